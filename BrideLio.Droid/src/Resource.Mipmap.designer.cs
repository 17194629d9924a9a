#pragma warning disable 1591

namespace BrideLio.Droid {
	public partial class Resource {

		public partial class Mipmap {
			// aapt resource value: 0x7f0e0000
			public const int icon = 2131623936;

			static Mipmap() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Mipmap() {
			}
		}
	}
}
#pragma warning restore 1591
