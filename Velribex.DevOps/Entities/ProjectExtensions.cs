/*
 * Copies Name, Description, Abbreviation, Url and RemoteState from source onto target in place,
 * and leaves every other property of target untouched.
 */
using Velribex.DevOps.Core.Contracts;

namespace Velribex.DevOps.Entities
{
    public static  class ProjectExtensions 
    {
        public static void UpdateFrom(this Project target, Project source)
        {
            target.Name = source.Name;
            target.Description = source.Description;
            target.Abbreviation = source.Abbreviation;
            target.Url = source.Url;
            target.RemoteState = source.RemoteState;
        }
    }
}
