/*
 * Describes an image resource by its Resources path and declared size, and loads the asset of type
 * T only when it is first needed.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Quariro.BambooBattle
{

    public class ImageDesc<T> where T : Object
    {

        private int mWidth;
        private int mHeight;
        private string mPath;
        private T mTexture;

        public ImageDesc(string path, int width, int height)
        {
            mPath = path;
            mWidth = width;
            mHeight = height;
        }

        public int width
        {
            get
            {
                return mWidth;
            }
        }

        public int height
        {
            get
            {
                return mHeight;
            }
        }

        public float ratio
        {
            get
            {
                // Width over height as a float: 200 by 100 gives 2.0. A height of 0 yields
                // infinity, or NaN when the width is also 0.
                return ((float)mWidth) / mHeight;
            }
        }

        public void PreLoad()
        {
            mTexture = Resources.Load<T>(mPath);
        }

        public string path
        {
            get
            {
                return mPath;
            }
        }

        public T image
        {
            get
            {
                // Loads lazily. If Resources.Load finds nothing, the field stays null and each
                // later access tries again.
                if (mTexture == null)
                {
                    PreLoad();
                }
                return mTexture;
            }
        }

        public string name
        {
            get
            {
                // Removes every occurrence of Frogs/ from the path; for example, Frogs/Green
                // becomes Green.
                return mPath.Replace("Frogs/", string.Empty);
            }
        }
    }

}
