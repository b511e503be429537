/*
 * Sends a JSON request to the Android side through a static bridge call and routes the reply back
 * to C# callbacks. Replies are not handed to callbacks directly. Each one is wrapped in a closure
 * and queued on CallbackDriver, whose component is created before the first scene loads. On
 * platforms other than Android and iOS, and whenever the call throws, the typed callback receives
 * null at once, so callers must handle a null response.
 */
using System;
using Native.Entities.Base;
using Native.Platform.Android;
using UnityEngine;
using UltimateJson;
using JetBrains.Annotations;
using Native.Platform;

namespace Native.Core
{
    public static class NativeBridging
    {
        private static CallbackDriver _callbackDrive;

        /// <summary>
        /// Unity runs this once at startup, before the first scene loads, so the driver object
        /// exists by the time scenes start.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void InitializeBeforeSceneLoad()
        {
            _callbackDrive = new GameObject().AddComponent<CallbackDriver>();
        }

        public static void connect<T>(BridgingRequest request, [CanBeNull] Action<BaseResponse<T>> callback = null,
            [CanBeNull] Action<string> callbackOriginal = null)
        {
            try
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    using var m_AndroidJavaClass = new AndroidJavaClass("com.starry.game.engine.EngineBridge");
                    // The request is serialised with JsonUtility here, while the two-callback
                    // overload uses JsonObject.Serialise.
                    m_AndroidJavaClass.CallStatic("gameCallNative",
                        JsonUtility.ToJson(request),
                        new AndroidProxy(new AndroidProxy.BridgingResponse((method, response) =>
                        {
                            Debug.Log("sdk-unity 原始数据: " + response);
                            // The callback work is queued together with its request instead of
                            // running inside the native reply handler.
                            CallbackDriver.PushCallbackQueue(request, () =>
                            {
                                // callback takes precedence. When both callbacks are given,
                                // callbackOriginal never runs.
                                if (callback != null)
                                {
                                    callback.Invoke(JsonObject.Deserialise<BaseResponse<T>>(response));
                                }else if (callbackOriginal != null)
                                {
                                    // Unwraps nested JSON that arrives as quoted strings. Example:
                                    // {"data":"{\"a\":1}"} first loses its backslashes, becoming
                                    // {"data":"{"a":1}"}. Then "{ becomes { and }" becomes },
                                    // giving {"data":{"a":1}}. Every backslash in the reply is
                                    // removed.
                                    string cb_res = response.Replace("\\", "").Replace("\"{", "{").Replace("}\"", "}").Replace("\"[","[").Replace("]\"","]");
                                    Debug.Log("sdk-unity 转换数据: " + cb_res);
                                    callbackOriginal.Invoke(cb_res);
                                }
                            });
                        }))
                    );
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Debug.Log("ios");
                }
                else
                {
                    // On other platforms the typed callback gets null synchronously, and
                    // callbackOriginal is not called.
                    callback?.Invoke(null);
                }
            }
            catch (Exception e)
            {
                // An exception during the bridge call also gives the typed callback a null
                // response.
                callback?.Invoke(null);
            }
        }


        /// <summary>
        /// Variant for native methods that reply through two callbacks. Each proxy deserialises its
        /// own reply into its own response type and queues it separately.
        /// </summary>
        public static void connect<T, D>(BridgingRequest request, Action<BaseResponse<T>> callback = null,
            [CanBeNull] Action<BaseResponse<D>> callback2 = null)
        {
            try
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    using var m_AndroidJavaClass = new AndroidJavaClass("com.starry.game.engine.EngineBridge");


                    // The first proxy feeds callback with BaseResponse<T>, and the second feeds
                    // callback2 with BaseResponse<D>.
                    m_AndroidJavaClass.CallStatic("gameCallNative",
                        JsonObject.Serialise(request),
                        new AndroidProxy(new AndroidProxy.BridgingResponse((method, response) =>
                        {
                            Debug.Log("sdk-unity 原始数据: " + response);
                            CallbackDriver.PushCallbackQueue(request, () =>
                            {
                                if (callback != null)
                                    callback.Invoke(JsonObject
                                        .Deserialise<BaseResponse<T>>(response));
                            });
                        })),
                        new AndroidProxy(new AndroidProxy.BridgingResponse((method, response) =>
                        {
                            CallbackDriver.PushCallbackQueue(request, () =>
                            {
                                if (callback2 != null)
                                {
                                    callback2.Invoke(JsonObject
                                        .Deserialise<BaseResponse<D>>(response));
                                }
                            });
                        }))
                    );
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Debug.Log("ios");
                }
                else
                {
                    // Only callback receives null here, and callback2 is left uncalled.
                    callback?.Invoke(null);
                    Debug.Log("editor");
                }
            }
            catch (Exception e)
            {
                callback?.Invoke(null);
            }
        }
    }
}
