#pragma warning disable 1591

namespace com.zenmeno.prinono.Droid {
    
    
    /// <summary>
    ///  Defines all of the resources availible in this application.
    ///  This class contains references to resources that are compiled
    ///  directly into your application package.
    ///  
    ///  These references allow you to access you resources within code
    ///  without the need of findViewById to access widgets within your
    ///  layouts.
    /// 
    ///  If you make changed to this class it is likely that you will
    ///  experience unexpected results. This class is automatically generated
    ///  and will be re-created each time you modify resources or add new
    ///  resources in your application.
    /// </summary>
    public partial class Resource {
        
        public partial class Style {
            
            static Style() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
