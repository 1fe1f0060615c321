using System;

namespace Platform.Sdk
{
   /// <summary>
   /// HTTP REST settings to be passed in when configuring a client
   /// </summary>
   public class HttpRestSettings
   {
      /// <summary>
      /// The default timeout for regular HTTP calls that aren't service discovery.
      /// 30 seconds by default.
      /// </summary>
      public TimeSpan DefaultHttpTimeout = TimeSpan.FromSeconds(30);
      /// <summary>
      /// The maximum time to retry HTTP requests.
      /// 30 seconds by default.
      /// </summary>
      public TimeSpan HttpRetryTimeout = TimeSpan.FromSeconds(30);
      /// <summary>
      /// The maximum number of times to retry an HTTP request before failing.
      /// 5 by default.
      /// </summary>
      public int MaxHttpRetries = 5;
      /// <summary>
      /// How long to delay between retry attempt.
      /// 1 second by default.
      /// </summary>
      public TimeSpan HttpRetryDelay = TimeSpan.FromMilliseconds(1000);

      /// <summary>
      /// If certificate validation is being disabled, set the maximum number of http connections that can be concurrently available 
      /// If certificate validation isn't being disabled, this is ignored and system default is used instead
      /// 5 by default.
      /// </summary>
      public int MaxConcurrentRequests = 5;
   }
}
