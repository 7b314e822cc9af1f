/*
 * Resolves the mobile and guard-tour API base URLs from one process-wide environment string held
 * in a static field. Both properties read that field on every access, so SetEnvironment must run
 * before URLs are read, and a later change affects every caller at once. An empty value selects
 * the api2 hosts, the test and dev names pick fixed hosts or local overrides, and any other name
 * becomes a subdomain of the test host.
 */
namespace Qualavo.Mobile.Shared;

public static class ServiceUrls
{
   private static string Environment = string.Empty;

   public static readonly string TestEnvironment = "test";
   public static readonly string DevEnvironment = "dev";
   
   public static string MobileBaseUrl
   {
      get
      {
         if (string.IsNullOrEmpty(Environment))
         {
            return "https://api2.service.example/mobile";
         }
            
         if (Environment == TestEnvironment)
         {
            return "https://test-api2.service.example/mobile";
         }
         
         if (Environment == DevEnvironment)
         {
            return System.Environment.GetEnvironmentVariable("QUALAVO_LOCAL_MOBILE_URL") ?? "https://10.0.2.2:5005";
         }
         
         return $"https://{Environment}.test-api2.service.example/mobile";
      }
   }
   
   public static string GuardTourBaseUrl
   {
      get
      {
         if (string.IsNullOrEmpty(Environment))
         {
            return "https://api2.service.example/guard-tours";
         }
            
         if (Environment == TestEnvironment)
         {
            return "https://test-api2.service.example/guard-tours";
         }
         
         if (Environment == DevEnvironment)
         {
            return System.Environment.GetEnvironmentVariable("QUALAVO_LOCAL_GUARDTOURS_URL") ?? $"http://10.0.2.2:50601";
         }
         
         return $"https://{Environment}.test-api2.service.example/guard-tours";
      }
   }
   
   public static void SetEnvironment(string? environment)
   {
      // Null is stored as empty, which selects the default hosts.
      Environment = environment ?? string.Empty;
   }
   
   public static string GetEnvironment()
   {
      return Environment;
   }
   
   public static void ResetEnvironment()
   {
      Environment = string.Empty;
   }
}
