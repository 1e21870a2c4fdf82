/*
 * Collects analytics parameters per context and sends named events with them. SetContextParam
 * stores a value under a context, keyed by the lowercased parameter name; Send copies that
 * context's stored values and lays the event's own parameters over them before handing everything
 * to AnalyticsService.LogEvent. The nested static classes group the event senders, each fixing the
 * event name and the context whose stored values go along.
 */
using System.Collections.Generic;

namespace Belsadex.Lingokids.Analytics
{
    /// <summary>
    /// Analytics events. Each Send hands one named event, with the params of its context merged in,
    /// to the analytics service.
    /// </summary>
    public class Events
    {
        public enum Context { Subscription, Activity, Launcher, Rate_Us_Reward, LKLive, MinigameTest, NewContent }
        public enum Parameter { Source, Feature, Activity, Partner, Product, Product_type, Currency, Revenue, Platform, Type, Category, Topic, Successes_VS_Attempts, Objectives }
        public enum Value { Arrows, Horizontal_Scroll, KidsMode, Kids_Launcher, Launcher }

        /// <summary>
        /// Per-context parameters; they stay until ResetContextParams clears the whole context, and
        /// setting an existing key replaces its old value.
        /// </summary>
        static Dictionary<Context, Dictionary<string, object>> m_contextParams = new Dictionary<Context, Dictionary<string, object>>();

        public static void SetContextParam(Context context, Parameter parameter, string value)
        {
            if (!m_contextParams.ContainsKey(context)) m_contextParams[context] = new Dictionary<string, object>();
            // Keys are lowercased names, so Parameter.Product_type is stored as product_type.
            m_contextParams[context][parameter.ToString().ToLower()] = value;
        }

        public static void SetContextParam(Context context, Parameter parameter, Value value)
        {
            // The value is lowercased too: Value.Kids_Launcher becomes kids_launcher.
            SetContextParam(context, parameter, value.ToString().ToLower());
        }

        public static void ResetContextParams(Context context)
        {
            // Removing a context that has nothing stored does nothing.
            m_contextParams.Remove(context);
        }

        static void Send(Context context, string eventName, Dictionary<string, object> parameters = null)
        {
            // A copy, so event parameters never enter the stored context; on a shared key the
            // event's value wins, e.g. a stored source of launcher and an event source of arrows
            // sends arrows.
            var all = m_contextParams.TryGetValue(context, out var contextParams) ? new Dictionary<string, object>(contextParams) : new Dictionary<string, object>();
            if (parameters != null) foreach (var p in parameters) all[p.Key] = p.Value;
            AnalyticsService.LogEvent(eventName, all);
        }

        static Dictionary<string, object> Param(string key, object value)
        {
            return new Dictionary<string, object> { { key, value } };
        }

        public static class Subscription
        {
            public static void SendSubscriptionEnter() { Send(Context.Subscription, "subscription_enter"); }
            public static void SendSubscriptionExit() { Send(Context.Subscription, "subscription_exit"); }
            public static void SendPurchaseClick() { Send(Context.Subscription, "subscription_purchase_click"); }
            public static void SendSubscriptionParentalControl(string result) { Send(Context.Subscription, "subscription_parental_control", Param("result", result)); }
            public static void SendSubscriptionPurchaseOK() { Send(Context.Subscription, "subscription_purchase_ok"); }
            public static void SendErrorEnter() { Send(Context.Subscription, "subscription_error_enter"); }
            public static void SendFeedbackExpensiveEnter() { Send(Context.Subscription, "subscription_feedback_expensive_enter"); }
        }

        public static class Share
        {
            /// <summary>
            /// Share events go out under the Subscription context, so they carry its stored values.
            /// </summary>
            public static void SendShareSent(string method) { Send(Context.Subscription, "share_sent", Param("method", method)); }
            public static void SendShareExit(string shared) { Send(Context.Subscription, "share_exit", Param("shared", shared)); }
        }

        public static class Vodafone
        {
            public static void SendSubscriptionPurchaseClick(string product) { Send(Context.Subscription, "vodafone_purchase_click", Param("product", product)); }

            /// <summary>
            /// Revenue and currency go as strings, as the caller passes them.
            /// </summary>
            public static void SendSubscriptionPurchaseOK(string product, string revenue, string currency)
            {
                Send(Context.Subscription, "vodafone_purchase_ok", new Dictionary<string, object> { { "product", product }, { "revenue", revenue }, { "currency", currency } });
            }
        }

        public static class Home
        {
            /// <summary>
            /// The home's enter event uses the Launcher context while activity_select uses
            /// Activity, so each picks up a different set of stored values.
            /// </summary>
            public static void SendLauncherEnter(string mode) { Send(Context.Launcher, "launcher_enter", Param("mode", mode)); }

            public static void SendActivitySelect(string activity, string type, string category, string topic, string partner, bool locked)
            {
                Send(Context.Activity, "activity_select", new Dictionary<string, object> { { "activity", activity }, { "type", type }, { "category", category }, { "topic", topic }, { "partner", partner }, { "locked", locked } });
            }
        }

        public static class History
        {
            /// <summary>
            /// History events share the Launcher context with the home's enter event.
            /// </summary>
            public static void SendHistoryEnter() { Send(Context.Launcher, "history_enter"); }
            public static void SendHistoryExit() { Send(Context.Launcher, "history_exit"); }
        }

        public static class NewContent
        {
            public static void SendNewContentEnter() { Send(Context.NewContent, "new_content_enter"); }
        }

        public static class MinigameTestEV
        {
            public static void SendTestEnter() { Send(Context.MinigameTest, "minigame_test_enter"); }
            /// <summary>
            /// The caller's parameters are laid over the MinigameTest context's; null sends the
            /// context's values alone.
            /// </summary>
            public static void SendTestExit(Dictionary<string, object> parameters) { Send(Context.MinigameTest, "minigame_test_exit", parameters); }
        }
    }
}

namespace Belsadex.Bravetor.Analytics
{
    /// <summary>The same events, reached under this namespace.</summary>
    public class Events : Belsadex.Lingokids.Analytics.Events { }
}
