#pragma warning disable 1591

namespace com.zenmeno.prinono.Droid {
	
	
	/// <summary>
	/// Marcador de posição de classe que permite a acessibilidade dos IDs gerados
	/// pelo marcador.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.0.93")]
	public partial class Resource {
		
		static Resource()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
