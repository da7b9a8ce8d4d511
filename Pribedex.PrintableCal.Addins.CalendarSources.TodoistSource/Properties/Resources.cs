namespace Pribedex.PrintableCal.Addins.CalendarSources.TodoistSource.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Built on first access and reused afterwards; the base name must match the
                // embedded resource name, or every lookup throws MissingManifestResourceException.
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Pribedex.PrintableCal.Addins.CalendarSources.TodoistSource.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap todoist {
            get {
                // While resourceCulture is null, lookups use the current UI culture; a missing key
                // yields null rather than an exception.
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("todoist", resourceCulture)));
            }
        }
        
        internal static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }
    }
}
