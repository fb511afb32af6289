// Stand-in for the Adjust SDK: start keeps the config; a tracked event is answered on a later frame by
// the config's success delegate with the event's callback id. Nothing is sent.
using System;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }

    public enum AdjustLogLevel { Verbose, Debug, Info, Warn, Error, Assert, Suppress }

    public class AdjustEventSuccess
    {
        public string CallbackId { get; set; }
    }

    public class AdjustConfig
    {
        internal Action<AdjustEventSuccess> success;

        public AdjustConfig(string appToken, AdjustEnvironment environment) { }

        public void setLogLevel(AdjustLogLevel logLevel) { }

        public void setEventSuccessDelegate(Action<AdjustEventSuccess> eventSuccessDelegate, string sceneName = "Adjust")
            => success = eventSuccessDelegate;
    }

    public class AdjustEvent
    {
        public AdjustEvent(string eventToken) { }

        public string CallbackId { get; private set; }

        public void setCallbackId(string callbackId) => CallbackId = callbackId;
    }

    public static class Adjust
    {
        static AdjustConfig config;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.Resetting += () => config = null;

        public static void start(AdjustConfig adjustConfig) => config = adjustConfig;

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (config == null) return;
            var success = config.success;
            Engine.Later(0, () => success?.Invoke(new AdjustEventSuccess { CallbackId = adjustEvent.CallbackId }));
        }
    }
}
