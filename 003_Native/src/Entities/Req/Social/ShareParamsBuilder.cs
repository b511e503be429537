/*
 * Builds the parameter dictionary for a share. The share type is fixed at creation, media objects
 * are set through chained setters, and build picks the one that matches the type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Native.Entities.Base;


namespace Native.Entities.Req.Social
{
    public class ShareParamsBuilder
    {
        private readonly ShareType shareType;
        private WebMedia webMedia;
        private PictureMedia pictureMedia;
        private VideoMedia videoMedia;

        private ShareParamsBuilder(ShareType shareType)
        {
            this.shareType = shareType;
        }

        public static ShareParamsBuilder newBuilder(ShareType shareType)
        {
            return new ShareParamsBuilder(shareType);
        }

        public ShareParamsBuilder setWebMedia(WebMedia webMedia)
        {
            this.webMedia = webMedia;
            return this;
        }

        public ShareParamsBuilder setPictureMedia(PictureMedia pictureMedia)
        {
            this.pictureMedia = pictureMedia;
            return this;
        }

        public ShareParamsBuilder setVideoMedia(VideoMedia videoMedia)
        {
            this.videoMedia = videoMedia;
            return this;
        }

        /// <summary>
        /// Example: newBuilder(ShareType.web).setWebMedia(w).build() returns {"web": w,
        /// "shareType": "web"}. Media set for other types are ignored, and a matching media that
        /// was never set is added as null.
        /// </summary>
        public Dictionary<string, object> build()
        {
            var paramBuilder = ParamsBuilder.newBuilder();
            switch (shareType)
            {
                case ShareType.web:
                    paramBuilder.addParam("web", webMedia);
                    break;
                case ShareType.video:
                    paramBuilder.addParam("video", videoMedia);
                    break;
                case ShareType.picture:
                    paramBuilder.addParam("picture", pictureMedia);
                    break;
                // Any ShareType value not named in a case, including a cast integer, throws before
                // shareType is added.
                default:
                    throw new InvalidEnumArgumentException("ShareType Unknown");
                // audio and text carry no media, so their dictionary holds only shareType.
                case ShareType.audio:
                case ShareType.text:
                    break;
            }

            paramBuilder.addParam("shareType", shareType.ToString());
            return paramBuilder.build();
        }
    }
}
