/*
 * Represents an owned item: an item type paired with a Parse Item object that stores its count and
 * owner. The static TypeMap holds one shared instance per type. RandomPick shuffles those
 * instances by rerolling their priorities, then returns the first one allowed in the current mode.
 * Save and Delete start the Parse operation without waiting for it.
 */
using Quariro.BambooBattle.Cloud;
using Parse;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quariro.BambooBattle.Item
{
    public class ItemObject
    {
        private IType mType;
        private ParseObject mParseObject;

        /// <summary>
        /// Registry keyed by item id.
        /// </summary>
        public static Dictionary<int, IType> TypeMap = new Dictionary<int, IType>() {
            { TypeCaveFrog.ID, new TypeCaveFrog() },
            { TypeCaveLizard.ID, new TypeCaveLizard () },
            { TypeDetonateBombs.ID, new TypeDetonateBombs() },
            { TypeDetonateCoins.ID, new TypeDetonateCoins() },
            { TypeLocalExtendLife.ID, new TypeLocalExtendLife() },
            { TypePokerJoker.ID, new TypePokerJoker() },
            { TypePokerMaxScore.ID, new TypePokerMaxScore() },
            { TypePushMaxScore.ID, new TypePushMaxScore() },
            { TypePushWall.ID, new TypePushWall() },
            { TypeTowerMoreOneTry.ID, new TypeTowerMoreOneTry() },
            { TypeTowerMoveFast.ID, new TypeTowerMoveFast() }
        };

        /// <summary>
        /// Without a Parse object, a new Item object is created, so mParseObject is set in both
        /// branches.
        /// </summary>
        public ItemObject(IType type, ParseObject po = null)
        {
            mType = type;
            if (po != null)
            {
                mParseObject = po;
            }
            else
            {
                mParseObject = ParseObject.Create("Item");
            }
        }

        /// <summary>
        /// Online, a type qualifies if it fits the game name, has the requested polarity and is not
        /// local-only. In local mode it must be local-only and fit the game, and polarity is
        /// ignored. Returns null when nothing qualifies. With the initial registry, Cave, Detonate,
        /// Poker, Push and Tower each have one positive and one negative type, so the online pick
        /// is fixed; for example, Poker and positive gives TypePokerMaxScore. Local mode gives
        /// TypeLocalExtendLife for any name.
        /// </summary>
        public static IType RandomPick(string name, bool isPositive)
        {
            // The list is a copy, so sorting leaves the registry's order alone, but the instances
            // are shared and their priorities change.
            List<IType> types = new List<IType>(TypeMap.Values);
            IType target = null;
            foreach (IType type in types)
            {
                type.ChangePriority();
            }
            types.Sort();
            foreach (IType type in types)
            {
                if (
                    (
                        !Config.isLocalGameMode
                        && type.IsGameCompatible(name)
                        && type.isPositive == isPositive
                        && !type.isForLocalGameOnly
                    )
                    ||
                    (
                        Config.isLocalGameMode
                        && type.isForLocalGameOnly
                        && type.IsGameCompatible(name)
                    )
                )
                {
                    target = type;
                    break;
                }
            }
            return target;
        }

        public int count
        {
            get
            {
                int num = 0;
                // A missing count field reads as 0.
                mParseObject.TryGetValue("count", out num);
                return num;
            }
            set
            {
                mParseObject["count"] = value;
            }
        }

        public ParseUser owner
        {
            get
            {
                ParseUser po = null;
                // Returns null when no owner is set.
                mParseObject.TryGetValue("owner", out po);
                return po;
            }
            set
            {
                mParseObject["owner"] = value;
            }
        }

        public IType type
        {
            get
            {
                return mType;
            }
        }

        public int id
        {
            get
            {
                return mType.id;
            }
        }

        public int price
        {
            get
            {
                return mType.price;
            }
        }

        public string descriptionKey
        {
            get
            {
                return mType.descriptionKey;
            }
        }

        public Sprite icon
        {
            get
            {
                return mType.icon;
            }
        }

        public void Save()
        {
            if (mParseObject != null)
            {
                mParseObject.SaveAsync();
            }
        }

        public void Delete()
        {
            if (mParseObject != null)
            {
                mParseObject.DeleteAsync();
            }
        }
    }
}
