namespace SyvaDor.Properties {
    using System;
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SyvaDor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap pc_install_bkg {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("pc_install_bkg")));
            }
        }
        
        internal static System.Drawing.Bitmap explore {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("explore")));
            }
        }
        
        internal static System.Drawing.Bitmap find {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("find")));
            }
        }
        
        internal static System.Drawing.Bitmap collaborate {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("collaborate")));
            }
        }
        
        internal static System.Drawing.Bitmap refine {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("refine")));
            }
        }
    }
}
