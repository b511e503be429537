/*
 * Sends analytics events to native through NativeBridging without waiting for replies. Each of the
 * three sendFB methods builds one AnalyticsEvent with its own CommonEventType and sends it twice:
 * once to the Firebase log call and once to the Facebook one. TenJin and Facebook custom events
 * each go to a single call.
 */
using System;
using System.Collections.Generic;
using Native.Core;
using Native.Api;
using Native.Entities.Req.Analytics;

namespace Native.Wrap
{
    public class AnalyticsSDK
    {
        public void sendFBCommonLog(String e, Dictionary<String, object> ev)
        {            
            // The same event object goes to both calls, so both report identical names and
            // parameters.
            AnalyticsEvent analyticsEvent = new AnalyticsEvent(CommonEventType.common, e, ev);            
            NativeBridging.connect<object>(AnalyticsApi.sendFirebaseLog(analyticsEvent));
            NativeBridging.connect<object>(AnalyticsApi.sendFacebookLog(analyticsEvent));
        }

        public void sendFBCompleteLog(String e, Dictionary<String, object> ev)
        {         
            AnalyticsEvent analyticsEvent = new AnalyticsEvent(CommonEventType.complete, e, ev);                  
            NativeBridging.connect<object>(AnalyticsApi.sendFirebaseLog(analyticsEvent)); 
            NativeBridging.connect<object>(AnalyticsApi.sendFacebookLog(analyticsEvent)); 
        }

        public void sendFBRevenueLog(String e, Dictionary<String, object> ev)
        {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent(CommonEventType.revenue, e, ev);
            NativeBridging.connect<object>(AnalyticsApi.sendFirebaseLog(analyticsEvent));
            NativeBridging.connect<object>(AnalyticsApi.sendFacebookLog(analyticsEvent));
        }

        public void sendTenJinLog(String e,String eventParams)
        {
            // Here the parameters arrive as one string rather than a dictionary, and the event
            // type is always common.
            NativeBridging.connect<object>(AnalyticsApi.sendTenJinLog(new TenJinEvent(CommonEventType.common, e, eventParams)));
        }

        public void sendFacebookCustomLog(FacebookCustomEvent evt)
        {
            NativeBridging.connect<object>(AnalyticsApi.sendFacebookCustomLog(evt));
        }
    }
}
