/*
 * Models a rectangle with a float position, an integer size, a color and a name. The area S is
 * fixed when the rectangle is built. Setting Rect_ratio reshapes the rectangle while keeping
 * roughly that area. random_edge and random_pos pick a random shape and a random place inside a
 * BigRect, and AddActiveRect adds the rectangle to that BigRect's activeRect list.
 */
using System;
using System.Drawing;

namespace KURSACH
{
    public class CRect
	{
        /// <summary>
        /// Area, assigned only in the constructors, so later changes to Width or Height leave it
        /// unchanged.
        /// </summary>
        int s;

        public int S { get => s;  }

        float x, y;
        int width;
        int height;
        string name;

        public float X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }

        public float Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }

        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                 height = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public float X_centre
        {
            get
            {
                // width / 2 is integer division, so an odd width of 5 adds 2, not 2.5.
                return (x + width / 2);
            }
        }

        public float Y_centre
        {
            get
            {
                return (y + height / 2);
            }
        }

        double rect_ratio = 1;

        public double Rect_ratio
        {
            get
            {
                return rect_ratio;
            }
            set
            {
                rect_ratio = value;
                // Starts from a square of side sqrt(S), then stretches the width and derives the
                // height to keep the area. For S = 10000 and ratio 1.2, the side is 100, Width is
                // 120 and Height is (int)(10000 / 120.0) = 83, so truncation loses a little area.
                Width = Height = (int)Math.Sqrt(S);
                Width =(int)( Width * rect_ratio);
                Height = (int)(s/(double)Width);
            }
        }

        public Color c = Color.Black;

        /// <summary>
        /// Shared by all instances, so every color and name comes from one sequence.
        /// </summary>
        static Random rnd = new Random();

        public CRect(float x, float y, int width, int height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
            s = width * height;
            c = Color.FromArgb(rnd.Next(255), rnd.Next(255), rnd.Next(255));
			// Names range from #1000 to #4999.
			name = "#" +(rnd.Next(4000)+1000);
		}

        public CRect(float x, float y, int width, int height, Color c)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            s = width * height;
            this.c = c;
            name = "#" + (rnd.Next(4000) + 1000);
        }

        /// <summary>
        /// This constructor leaves name null.
        /// </summary>
        public CRect(BigRect br, int width, int height)
        {
            x = rnd.Next(br.Width);
            y = rnd.Next(br.Height);
            this.width = width;
            this.height = height;
            s = width * height;
            c = Color.FromArgb(rnd.Next(255), rnd.Next(255), rnd.Next(255));
        }

        public CRect(string name, int s)
        {
            this.name = name;
            this.s = s;
            width = (int)Math.Sqrt(s);
            height = (int)Math.Sqrt(s);
            c = Color.FromArgb(rnd.Next(255), rnd.Next(255), rnd.Next(255));
            random_edge();
        }

        public void random_edge()
        {
            // Ratio lies between 0.700 and 1.299.
            Rect_ratio = rnd.Next(700, 1300) / 1000.0;
        }

        public void random_pos(BigRect br)
        {
            // The upper bound is exclusive, so the rectangle stays fully inside br, and
            // Random.Next throws if the width exceeds br.Width.
            x = rnd.Next(0, br.Width - width);
            y = rnd.Next(0, br.Height - height);
        }

        public void AddActiveRect(BigRect br)
        {
            br.activeRect.Add(this);
        }
    }
}
