/*
 * Creates requests for HTTP calls, downloads and cloud uploads. Scalar arguments are packed by
 * ParamsBuilder under fixed string keys such as url and downloadDirectory. Arrays and
 * upload-settings objects become the payload directly. Every method returns the BridgingRequest
 * from BridgingRequestHelper.createRequest without sending it.
 */
using System.Collections.Generic;
using Native.Entities.Base;
using Native.Entities.Req.Network;
using Native.Entities.Req.System;
using Native.Utils;

namespace Native.Api
{
    public static class NetworkApi
    {
        public static BridgingRequest httpGETRequest(string url)
        {
            var param = ParamsBuilder.newBuilder()
                .addParam("url", url)
                .build();
            return BridgingRequestHelper.createRequest("httpGETRequest", param);
        }

        public static BridgingRequest httpPOSTRequest(string url, Dictionary<string, object> param)
        {
            var paramsBuilder = ParamsBuilder.newBuilder()
                .addParam("url", url)
                .addParam("param", param)
                .build();
            return BridgingRequestHelper.createRequest("httpPOSTRequest", paramsBuilder);
        }

        public static BridgingRequest downloadPictures(params DownloadPicture[] pictures)
        {
            // Because of params, a call with no pictures passes an empty array, not null, as the
            // payload.
            return BridgingRequestHelper.createRequest("downloadPictures", pictures);
        }

        public static BridgingRequest downloadFile(string url, string downloadDirectory)
        {
            var param = ParamsBuilder.newBuilder()
                .addParam("url", url)
                .addParam("downloadDirectory", downloadDirectory)
                .build();
            return BridgingRequestHelper.createRequest("downloadFile", param);
        }

        public static BridgingRequest uploadQiNiu(QiNiuParams qiNiuParams)
        {
            // The three upload methods differ only in command name, and each provider's settings
            // object is the entire payload.
            return BridgingRequestHelper.createRequest("uploadQiNiu", qiNiuParams);
        }

        public static BridgingRequest uploadAliYun(AliYunParams aliYunParams)
        {
            return BridgingRequestHelper.createRequest("uploadAliYun", aliYunParams);
        }

        public static BridgingRequest uploadAWS(AwsParams awsParams)
        {
            return BridgingRequestHelper.createRequest("uploadAWS", awsParams);
        }
    }
}
