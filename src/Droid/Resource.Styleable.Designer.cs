#pragma warning disable 1591

namespace Velvetec.Droid {
	
	
	public partial class Resource {

		public partial class Styleable
		{
			static Styleable() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			private Styleable() {
			}
		}
	}
}
#pragma warning restore 1591
