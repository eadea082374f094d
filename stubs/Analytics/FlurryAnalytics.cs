// Replaces Prime31's Flurry Analytics plugin (FlurryAnalytics, Android calls): each call is printed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        /// <summary>
        /// In this stub the call is only printed and p_captureUncaughtExceptions is ignored, unlike
        /// the plugin, which starts a Flurry session that can report uncaught exceptions.
        /// </summary>
        public static void startSession(string p_apiKey, bool p_captureUncaughtExceptions)
        {
            Record("startSession " + p_apiKey);
        }

        public static void setContinueSessionMillis(long p_milliseconds)
        {
            Record("setContinueSessionMillis " + p_milliseconds);
        }

        public static void logEvent(string p_eventName, bool p_isTimed)
        {
            Record("logEvent " + p_eventName + (p_isTimed ? " timed" : string.Empty));
        }

        public static void logEvent(string p_eventName, Dictionary<string, string> p_parameters, bool p_isTimed)
        {
            Record("logEvent " + p_eventName + (p_isTimed ? " timed " : " ") + Format(p_parameters));
        }

        public static void endTimedEvent(string p_eventName, Dictionary<string, string> p_parameters)
        {
            Record("endTimedEvent " + p_eventName + " " + Format(p_parameters));
        }

        private static string Format(Dictionary<string, string> p_parameters)
        {
            if (null == p_parameters)
            {
                return "{}";
            }
            return "{" + string.Join(", ", p_parameters.Select(p => p.Key + "=" + p.Value)) + "}";
        }

        private static void Record(string p_call)
        {
            Debug.Log("Flurry " + p_call);
        }
    }
}
