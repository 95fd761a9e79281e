/*
 * Reports whether the app runs as a packaged app, checking only once.
 */
using System;
using System.Windows;

namespace Console
{
    public static class StoreControl
    {
        private static bool? _fromStore;

        public static bool FromStore
        {
            get 
            {
                if (_fromStore == null)
                {
                    try
                    {
                        // Reading Package.Current throws when the process has no package identity,
                        // so success means true and the result is cached in the nullable field.
                        var package = Windows.ApplicationModel.Package.Current;
                        _fromStore = true;
                    }
                    catch (Exception)
                    {
                        _fromStore = false;
                    }
                }

                return _fromStore.Value;
            }
        }
    }
}
