using System;

namespace Velribex.DevOps.Entities.Enums
{
    /// <summary>
    /// Available field data types
    /// </summary>
    public enum WorkItemFieldType
    {
        /// <summary>
        /// Unicode, no higher ascii (0-9a-zA-Z,./;'\][=-)
        /// </summary>
        String = 0,

        /// <summary>
        /// Signed 32bit integer
        /// </summary>
        Integer = 1,

        /// <summary>
        /// Date & time
        /// </summary>
        DateTime = 2,

        /// <summary>
        /// Plain text
        /// </summary>
        PlainText = 3,

        /// <summary>
        /// Html 
        /// </summary>
        Html = 4,

        /// <summary>
        /// Tree
        /// </summary>
        TreePath = 5,

        /// <summary>
        /// No summary is given for this value; its number 6 must stay fixed.
        /// </summary>
        History = 6,

        /// <summary>
        /// Signed 64bit double precision floating point
        /// </summary>
        Double = 7,

        /// <summary>
        /// Microsoft Guid 
        /// </summary>
        Guid = 8,

        /// <summary>
        /// True/False
        /// </summary>
        Boolean = 9,

        /// <summary>
        /// Identity
        /// </summary>
        Identity = 10,


        /// <summary>
        /// A picklist of strings
        /// </summary>
        PicklistString = 11,


        /// <summary>
        /// A picklist of ints
        /// </summary>
        PicklistInteger = 12,

        /// <summary>
        /// A picklist of doubles
        /// </summary>
        PicklistDouble = 13
    }
}
