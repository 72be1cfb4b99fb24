/*
 * Picks an ad provider for each ad kind from the IAdsProvider components on the same GameObject.
 * Awake groups these components by kind. GetProvider draws one of them using weights read from the
 * current ParseConfig, and uses the first one when the weights give no pick.
 * RetireAndGetNextProvider drops a provider from its kind for the rest of this component's life
 * and returns the next one left.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;
using Quariro.BambooBattle.Cloud;
using Quariro.Unity.Ads.AdsProvider;

namespace Quariro.Unity.Ads
{
    public class AdsManagerV2 : MonoBehaviour
    {
        /// <summary>
        /// Each list keeps the GetComponents order, which decides both the fallback provider and
        /// which provider comes next after one is retired.
        /// </summary>
        private Dictionary<AdsHelper.AdsType, List<IAdsProvider>> mProvidersDict =
            new Dictionary<AdsHelper.AdsType, List<IAdsProvider>>();

        private void Awake()
        {
            IAdsProvider[] providers = GetComponents<IAdsProvider>();
              foreach (var provider in providers)
            {
                List<IAdsProvider> typeProviders;
                // A kind becomes a key only if at least one component reports it, so GetProvider
                // or retiring for any other kind throws KeyNotFoundException.
                if (!mProvidersDict.ContainsKey(provider.type))
                {   
                    typeProviders = new List<IAdsProvider>();
                    mProvidersDict.Add(provider.type, typeProviders);
                    
                }
                else
                {
                    typeProviders = mProvidersDict[provider.type];
                }
                typeProviders.Add(provider);
            }




        }

        private string GetCloudKey(AdsHelper.AdsType type, IAdsProvider provider)
        {
            // Builds the config key from the enum name and the provider name, for example Reward
            // and AdMob give AdWeight_Reward_AdMob.
            return "AdWeight_" + type + "_" + provider.provider;
        }

        private IAdsProvider PickAProvider(AdsHelper.AdsType type, List<IAdsProvider> providers)
        {
            ParseConfig config = null;
            IAdsProvider theProvider = null;
            try
            {
                config = ParseConfig.CurrentConfig;
            }
            catch (System.Exception e)
            {
                 Debug.LogError("Fail to get ParseConfig: " + e);
            }

            // 如果config成功读取
            if (config != null)
            {
                float theWeight;

                // 计算weight总和
                float totalWeight = 0;

                // Providers with no weight key are skipped here and in the draw loop, so they can
                // only be reached through the fallback.
                foreach (var provider in providers)
                {
                    if (config.TryGetValue<float>(GetCloudKey(type, provider), out theWeight))
                    {
                        totalWeight += theWeight;
                    }
                }

                // 概率计算
                float random = Random.Range(0, totalWeight);
                // This is reused as the running lower bound of each slice. With weights 2 and 3, a
                // draw of 3.5 misses [0,2] and lands in [2,5], so the second provider is picked.
                totalWeight = 0;

                foreach (var provider in providers)
                {
                    if (config.TryGetValue<float>(GetCloudKey(type, provider), out theWeight))
                    {
                        // A weight of zero or less never wins, so when all weights are zero
                        // theProvider stays null.
                        if (theWeight > 0 && random >= totalWeight && random <= totalWeight + theWeight)
                        {
                            theProvider = provider;
                            break;
                        }

                        totalWeight += theWeight;
                    }
                }
            }

            // 如果没有概率或读取config失败,那么使用第一个
            if (theProvider == null)
            {
                // This also covers a failed config read, and it needs at least one provider in the
                // list.
                theProvider = providers[0];
            }

            if (theProvider != null)
            {
                Debug.Log("Pick a " + theProvider.type + " ad from " + theProvider.provider);
            }

            return theProvider;
        }

        public IAdsProvider GetProvider(AdsHelper.AdsType type)
        {
            return PickAProvider(type, mProvidersDict[type]);
        }

        public IAdsProvider RetireAndGetNextProvider(IAdsProvider provider)
        {
            IAdsProvider nextProvider = null;
            List<IAdsProvider> typeProviders = mProvidersDict[provider.type];
            // The removal is permanent, so later GetProvider calls for this kind never draw the
            // retired provider.
            typeProviders.Remove(provider);
            if (typeProviders.Count > 0)
            {
                // The result is null once no provider of this kind is left.
                nextProvider = typeProviders[0];
            }

            Debug.Log("Retire " + provider.provider);
            return nextProvider;
        }
    }
}
