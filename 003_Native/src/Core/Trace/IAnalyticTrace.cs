/*
 * Declares an ad trace contract: init receives an AdConfig and a SubmitEventListener, traceAdLog
 * takes each ad response, and the listener's list is marked CanBeNull, so handlers must accept
 * null.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Native.Entities.Base;
using Native.Entities.Common;
using Native.Entities.Resp.Ad;

namespace Native.Core.Trace
{
    public delegate void SubmitEventListener([CanBeNull] List<Dictionary<string, object>> evt);
    
    public interface IAnalyticTrace
    {
        void init(AdConfig adConfig, SubmitEventListener submitEventListener);
        void traceAdLog(BaseResponse<AdDetail> adDetail);
        void resetPrice();
    }
}
