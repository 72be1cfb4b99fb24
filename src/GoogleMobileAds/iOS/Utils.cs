/*
 * Turns a managed AdRequest into a native request handle for the iOS plugin. It creates the native
 * request, then copies over each keyword and test device. The birthday, gender and child-directed
 * flag are copied only when they have a value, and every extra is copied as a key/value pair. The
 * request agent string is set last, and the raw pointer is returned for the caller to pass on.
 */
#region

using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

#endregion

namespace GoogleMobileAds.iOS
{
    internal class Utils
    {
        public static IntPtr BuildAdRequest(AdRequest request)
        {
            var requestPtr = Externs.GADUCreateRequest ();
            foreach (var keyword in request.Keywords)
            {
                Externs.GADUAddKeyword(requestPtr, keyword);
            }
            foreach (var testDevice in request.TestDevices)
            {
                Externs.GADUAddTestDevice(requestPtr, testDevice);
            }
            if (request.Birthday.HasValue)
            {
                var birthday = request.Birthday.Value;
                Externs.GADUSetBirthday(requestPtr, birthday.Year, birthday.Month, birthday.Day);
            }
            if (request.Gender.HasValue)
            {
                // Gender crosses the native boundary as its enum's integer value.
                Externs.GADUSetGender(requestPtr, (int)request.Gender.Value);
            }
            if (request.TagForChildDirectedTreatment.HasValue)
            {
                Externs.GADUTagForChildDirectedTreatment(requestPtr,
                    request.TagForChildDirectedTreatment.Value);
            }
            foreach (KeyValuePair<string, string> entry in request.Extras)
            {
                Externs.GADUSetExtra(requestPtr, entry.Key, entry.Value);
            }
            Externs.GADUSetRequestAgent(requestPtr, "unity-3.0.0");
            return requestPtr;
        }
    }
}
