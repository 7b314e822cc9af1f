// Stand-in for the Android platform APIs that PlatformInfoService calls (temporary; replaced by stubs/Maui/Android).
namespace Android.Content.PM { public class PackageInfo { public string? VersionName {get;set;} public long LongVersionCode {get;set;} } public class PackageManager { public PackageInfo GetPackageInfo(string n,int f)=>new(); } }
namespace Android.Content { public class ContentResolver {} public class Context { public Android.Content.PM.PackageManager? PackageManager=>new(); public string? PackageName=>"x"; public ContentResolver ContentResolver=>new(); } }
namespace Android.App { public static class Application { public static Android.Content.Context Context => new(); } }
namespace Android.Provider { public static class Settings { public static class Secure { public const string AndroidId="android_id"; public static string? GetString(Android.Content.ContentResolver r, string k)=>"x"; } } }
