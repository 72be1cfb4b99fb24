/*
 * Gives static helpers for sending analytics through a GoogleAnalyticsV3 component. The component
 * is looked up on the GameObject tagged "Cloud" and kept in a static field. Every helper fetches
 * that instance first, logs an error and returns without sending if it is missing, and otherwise
 * builds a hit for screens, timings, events, exceptions or a user id. Start sends one
 * device-information event when the component begins.
 */
using UnityEngine;

namespace Quariro.BambooBattle.Cloud {
    public class GA : MonoBehaviour {

        /// <summary>
        /// Filled on the first successful lookup and reused after that; it stays null, and the
        /// lookup repeats, until a tagged object with the component exists.
        /// </summary>
        public static GoogleAnalyticsV3 googleAnalytics;

        public static GoogleAnalyticsV3 getGAInstance()
        {
            if (googleAnalytics == null)
            {
                GameObject go = GameObject.FindGameObjectWithTag("Cloud");
                if (go != null)
                {
                    googleAnalytics = go.GetComponent<GoogleAnalyticsV3>();
                }
            }
            return googleAnalytics;
        }

        public static void screen(string screenName)
        {
            var googleAnalytics = getGAInstance();
            if (googleAnalytics == null)
            {
                Debug.LogError("GA instance return null");
                return;
            }
            googleAnalytics.LogScreen(screenName);

        }

        /// <summary>
        /// Writes the timing to the console before sending it, so hits are visible in the log even
        /// where nothing reaches the service.
        /// </summary>
        public static void reportTiming(string category,long interval,string name,string label)
        {
            var googleAnalytics = getGAInstance();
            if (googleAnalytics == null)
            {
                Debug.LogError("GA instance return null");
                return;
            }

            string msg = string.Format( "GA Timing Event: {0}, {1}, {2}, {3}", category, interval, name, label );
            Debug.Log( msg );

            googleAnalytics.LogTiming(new TimingHitBuilder()
                .SetTimingCategory(category) //Required - Set the timing category
                .SetTimingInterval(interval)//Required - set the timing interval
                .SetTimingName(name) //Required
                .SetTimingLabel(label)); 
        }

        /// <summary>
        /// Report the specified category, action, label and value.
        /// </summary>
        /// <param name="category">Category.</param>
        /// <param name="action">Action.</param>
        /// <param name="label">Label.</param>
        /// <param name="value">Value.</param>
        public static void report(string category, string action, string label = null, int value = 0)
        {
            var googleAnalytics = getGAInstance();
            if (googleAnalytics == null)
            {
                Debug.LogError("GA instance return null");
                return;
            }

            // The label defaults to null and the value to 0, and both are sent as given.
            string msg = string.Format( "GA Event: {0}, {1}, {2}, {3}", category, action, label, value );
            Debug.Log( msg );

            //Send Event to Google Analytics
            googleAnalytics.LogEvent(new EventHitBuilder()
                                     .SetEventCategory(category)                                    											//Required - Set Event Category
                                     .SetEventAction(action)                                        											//Required - Set Event Action
                                     .SetEventLabel(label)                                           											//Set Event Label
                                     .SetEventValue(value)                                        												//Set Event Value
                                     );
        }

        /// <summary>
        /// Every exception is sent as fatal, using its ToString text, which includes the stack
        /// trace.
        /// </summary>
        public static void exception(System.Exception exception)
        {
            var googleAnalytics = getGAInstance();
            if (googleAnalytics == null)
            {
                Debug.LogError("GA instance return null");
                return;
            }


            //Send Event to Google Analytics
            googleAnalytics.LogException(new ExceptionHitBuilder()
                                         .SetExceptionDescription(exception.ToString())                  //Required - Set the exception description.
                                         .SetFatal(true));                                              //Set the exception as fatal.
        }

        /// <summary>
        /// Write-only; the value goes straight to SetUserIDOverride, and nothing happens except an
        /// error log when no instance is found.
        /// </summary>
        public static string userId{

            set{
				var googleAnalytics = getGAInstance();
				if(googleAnalytics == null)
				{
					Debug.LogError("GA instance return null");
					return;
				}

				googleAnalytics.SetUserIDOverride(value);
			}


		}


        void Start()
        {
			// The label reads "model>name: id" from the device model, device name and unique
			// identifier.
			string info = string.Format("{0}>{1}: {2}", SystemInfo.deviceModel, SystemInfo.deviceName, SystemInfo.deviceUniqueIdentifier);
			report("Main", "GA Init", info);
        }

        void Update()
        {
        }
    }
}
