/*
 * Copies property values between objects by reflection, matching properties by name. Map reads
 * each source property that has a public getter and writes it to the target property of the same
 * name, if that property has a public setter. Target properties with no matching source property
 * are left alone. Map<T> and MapToList create new targets with their parameterless constructors
 * and fill them through Map; MapToList keeps the list order.
 */
using System.Reflection;

namespace Velribex.DevOps.Core.Helpers
{
    public static class PropertyMapper
    {

        public static void Map(object source, object target)
        {
            // GetRuntimeProperties also returns non-public properties, which is why each getter is
            // checked for being public.
            var propertiesFrom = source.GetType().GetRuntimeProperties();
            var objectType = target.GetType();
            foreach (var sourceProp in propertiesFrom)
            {
                var getMethod = sourceProp.GetMethod;
                if (getMethod != null && getMethod.IsPublic)
                {
                    var setProp = objectType.GetRuntimeProperty(sourceProp.Name);
                    if (setProp == null) { continue; }

                    if (setProp.PropertyType.Equals(sourceProp.PropertyType))
                    {
                        var setMethod = setProp.SetMethod;
                        if (setMethod != null && setMethod.IsPublic)
                        {
                            var data = sourceProp.GetValue(source);
                            setProp.SetValue(target, data);
                        }
                    }
                    else
                    {
                        // When the declared types differ, the copy only works if the setter
                        // accepts the runtime value, such as a derived type or null. Setting a
                        // string into an int property throws; the exception is swallowed and that
                        // property is skipped.
                        try
                        {
                            var setMethod = setProp.SetMethod;
                            if (setMethod != null && setMethod.IsPublic)
                            {
                                var data = sourceProp.GetValue(source);
                                setProp.SetValue(target, data);
                            }
                        }
                        catch (Exception) { }
                    }

                }
            }


        }

        public static T Map<T>(object source) where T : new()
        {
            var target = new T();

            Map(source, target);


            return target;
        }

        public static List<T2> MapToList<T2>(System.Collections.IList source)
        where T2 : new()
        {
            var list = new List<T2>();

            foreach (var item in source)
            {
                var target = new T2();

                Map(item, target);

                list.Add(target);
            }

            return list;
        }

    }
}
