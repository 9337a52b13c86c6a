/*
 * Extension methods that wrap an inner result in a new outer result tagged with the caller's
 * source. The outer result keeps the serial number and stores the inner one in InnerResult so the
 * chain can be followed back.
 */
namespace Garvevik.Types
{
   public static class ResultHelper
   {
      /// <summary>
      /// A null innerResult throws NullReferenceException on the first property read.
      /// </summary>
      public static LowLevelResult NestInLowLevelResult(this LowLevelResult innerResult, ResultSource outerSource)
      {
         LowLevelResult outerResult = new LowLevelResult(innerResult.SerialNumber, innerResult.Error, outerSource)
         {
            InnerResult = innerResult
         };
         return outerResult;
      }

      public static DeviceResult NestInDeviceResult(this LowLevelResult innerResult, ResultSource outerSource)
      {
         // Only success or failure carries over: any low-level failure becomes
         // DeviceErrorInternalBoardError, and the specific error remains reachable through
         // InnerResult.
         DeviceResult outerResult = new DeviceResult(
            innerResult.SerialNumber,
            innerResult.IsSuccess
                ? ResultValue.DeviceNoError
                : ResultValue.DeviceErrorInternalBoardError,
            outerSource)
         {
            InnerResult = innerResult
         };

         return outerResult;
      }

      public static DeviceResult NestInDeviceResult(this DeviceResult innerResult, ResultSource outerSource)
      {
         DeviceResult outerResult = new DeviceResult(innerResult.SerialNumber, innerResult.Value, outerSource)
         {
            InnerResult = innerResult
         };

         return outerResult;
      }
   }
}
