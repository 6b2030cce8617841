/*
 * Holds an immutable width and height and prints them; for example, new Dimensions(320,
 * 480).ToString() returns width:320, height:480.
 */
using System;

namespace AgricultureApp
{
    public class Dimensions
    {
        /// <summary>
        /// Readonly and set only by the constructor, so an instance never changes.
        /// </summary>
        private readonly int width;
        private readonly int height;

        public Dimensions(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
        public int Width
        {
            get
            {
                return width;
            }
        }
        public int Height
        {
            get
            {
                return height;
            }
        }
        public override String ToString()
        {
            return String.Format("width:{0}, height:{1}", Width, Height);
        }
    }
}
