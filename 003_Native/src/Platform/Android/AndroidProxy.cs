/*
 * Receives Java callbacks through AndroidJavaProxy and forwards each onResponse call to the
 * delegate given at construction.
 */
using UnityEngine;

namespace Native.Platform.Android
{
    public class AndroidProxy : AndroidJavaProxy
    {
        private readonly BridgingResponse response;

        public AndroidProxy(BridgingResponse response) : base("com.starry.game.engine.callback.NativeCallback")
        {
            this.response = response;
        }

        /// <summary>
        /// AndroidJavaProxy matches Java interface calls to C# methods by name, so this name must
        /// stay onResponse.
        /// </summary>
        public void onResponse(string callbackMethod, string response)
        {
            this.response(callbackMethod, response);
        }

        public delegate void BridgingResponse(string callbackMethod, string response);
    }
}
