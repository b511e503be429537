/*
 * Runs a coroutine for the life of the app that drains queued callbacks and keeps a rewarded-video
 * preload going. PushCallbackQueue adds actions under callbackQueuelock. Each frame,
 * blockingQueueEnumerator takes at most one action under the same lock and runs it. It then reads
 * the shared static _AdsLoadStat and isOnline to decide whether to call
 * AdSDK.preloadADRewardVideo, so NativeSDK.Instance.AdSDK must exist before isOnline becomes true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Native.Entities.Base;
using UnityEngine;

namespace Native
{
    public class CallbackDriver : MonoBehaviour
    {
        /// <summary>
        /// Starts as Loading. The coroutine sets it to Loading when a preload starts and to Loaded
        /// or NotLoad from the result; a result that arrives while it is Playing is ignored.
        /// </summary>
        public static AdsLoadStat _AdsLoadStat = AdsLoadStat.Loading;
        
        public static Queue<Action> _callbackQueue = new Queue<Action>();

        /// <summary>
        /// Deadline after which a preload still in Loading is started again; it is set 30 seconds
        /// ahead at Start and at each new preload.
        /// </summary>
        private float preLoadTime;
        static WaitForSeconds _wait = new WaitForSeconds(0.1f);

        static WaitForEndOfFrame _waitWaitForEndOfFrame = new WaitForEndOfFrame();

        public static bool isOnline = false;

        private void Start()
        {
            DontDestroyOnLoad(gameObject);
            StartCoroutine(blockingQueueEnumerator());
            // Example: Start at Time.time 5 gives a deadline of 35, so with the initial Loading
            // state the first preload waits until after 35 unless the state becomes NotLoad first.
            preLoadTime=Time.time+30;
        }

        /// <summary>
        /// The request is read only for the log line; the action runs later inside the coroutine,
        /// not during this call.
        /// </summary>
        public static void PushCallbackQueue(BridgingRequest request,Action action)
        {
            lock (callbackQueuelock)
            {
                Debug.Log("starry-unity  PushCallbackQueue "+request.callNativeMethod);
                _callbackQueue.Enqueue(action);
            }
        }            
    
        public IEnumerator blockingQueueEnumerator()
        {
            while (true)
            {
                // Only one action is handled per pass, so five queued actions take five frames.
                if (_callbackQueue.Count > 0)
                {
                    lock (callbackQueuelock)
                    {
                        Action result=null;
                        result=_callbackQueue.Dequeue();
                        Debug.Log("starry-unity  CallbackQueue Dequeue");
                        if(result is{})
                        {
                            Debug.Log("starry-unity  CallbackQueue Invoke");
                            // Exceptions are logged and not rethrown, because an exception
                            // escaping a coroutine would end it and stop all later callbacks and
                            // preloads.
                            try
                            {
                                result.Invoke();
                            }
                            catch (Exception e)
                            {
                                Debug.LogError(e);
                            }
                            result = null;
                        }
                    }
                }
                // A new preload starts after a failure, or when one has stayed Loading past
                // preLoadTime; Loaded and Playing never start one. While isOnline is false nothing
                // happens and the deadline is left as it is.
                if(_AdsLoadStat==AdsLoadStat.NotLoad ||(Time.time>preLoadTime && _AdsLoadStat == AdsLoadStat.Loading))
                {
                    if(isOnline)
                    {
                        preLoadTime=Time.time+30;
                        _AdsLoadStat = AdsLoadStat.Loading;
                        NativeSDK.Instance.AdSDK.preloadADRewardVideo(stat =>
                        {
                            if(_AdsLoadStat == AdsLoadStat.Playing){
                                return;
                            }
                            if (stat)
                            {
                                _AdsLoadStat = AdsLoadStat.Loaded;
                            }
                            else
                            {
                                _AdsLoadStat = AdsLoadStat.NotLoad;
                            }
                        });
                    }
                }

                yield return _waitWaitForEndOfFrame;
            }
        }
        static readonly object callbackQueuelock = new object();
    }

}
