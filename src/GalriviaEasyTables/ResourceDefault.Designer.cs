namespace Galrivia.EasyTables {
    /// <summary>
    ///   A strongly-typed resource class for the files written on the first start
    ///   (ResourceDefault.resx): config.xml and default.xml, shipped beside it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResourceDefault {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal ResourceDefault() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Galrivia.EasyTables.ResourceDefault", typeof(ResourceDefault).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   The bytes of config.xml.
        /// </summary>
        internal static byte[] _config {
            get {
                return ((byte[])(ResourceManager.GetObject("_config")));
            }
        }
        
        /// <summary>
        ///   The bytes of default.xml.
        /// </summary>
        internal static byte[] _default {
            get {
                return ((byte[])(ResourceManager.GetObject("_default")));
            }
        }
    }
}
