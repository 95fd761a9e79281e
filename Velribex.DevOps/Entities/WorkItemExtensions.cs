namespace Velribex.DevOps.Entities
{
    public static class WorkItemExtensions
    {
        /// <summary>
        /// Copies the descriptive fields, the colour and the form definition from source onto target; its ids
        /// are left as they are.
        /// </summary>
        public static void UpdateFrom(this WorkItemType target, WorkItemType source)
        {
            target.Name = source.Name;
            target.Description = source.Description;
            target.Color = source.Color;
            target.IsDisabled = source.IsDisabled;
            target.XmlForm = source.XmlForm;
            target.Url = source.Url;
        }
    }
}
