#pragma warning disable 1591

namespace AlarmClock {
	
	
	/// <summary>
	///  リソースのアクセスに使用する、自動生成されたクラスです。
	/// </summary>
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
	}
}
#pragma warning restore 1591
