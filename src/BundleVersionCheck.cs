/// <summary>
/// アプリのバンドルバージョン
/// </summary>
public static class BundleVersionCheck {
	#region 定義

	/// <summary>
	/// バンドルバージョン (major.minor.patch)
	/// </summary>
	public const string BundleVersion = "1.0.0";
	#endregion
}
