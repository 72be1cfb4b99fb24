/*
 * Common base for item types. Subclasses supply the id, price, text keys, polarity and game
 * compatibility. The base adds a random priority used for shuffling, an icon loaded from Items/
 * plus the id (id 9 loads Items/9), a default 5-second duration and a default of not being
 * local-only.
 */
using System;
using UnityEngine;

namespace Quariro.BambooBattle.Item
{
    public abstract class AbstractType : IComparable<IType>, IType
    {

        private float mPriority;

        public abstract int id
        {
            get;
        }

        public abstract int price
        {
            get;
        }

        public abstract string descriptionKey
        {
            get;
        }

        public abstract bool isPositive
        {
            get;
        }

        public abstract string useItemDescriptionKey
        {
            get;
        }

        public abstract bool IsGameCompatible(string name);

        public void ChangePriority()
        {
            // Random.value lies between 0 and 1. Rerolling every type and then sorting with
            // CompareTo puts them in random order.
            mPriority = UnityEngine.Random.value;
        }

        public float priority
        {
            get
            {
                return mPriority;
            }
        }

        public virtual Sprite icon
        {
            get
            {
                return Resources.Load<Sprite>("Items/" + id);
            }
        }

        public virtual float duration
        {
            get
            {
                return 5;
            }
        }

        public int CompareTo(IType other)
        {
            // Orders by ascending priority; equal priorities compare as 0.
            return mPriority.CompareTo(other.priority);
        }

        public virtual bool isForLocalGameOnly
        {
            get
            {
                return false;
            }
        }


    }
}
