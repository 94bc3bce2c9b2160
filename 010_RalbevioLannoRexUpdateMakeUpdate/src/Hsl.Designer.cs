using System;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	internal struct Hsl
	{
		public double H;
		public double S;
		public double L;

		public static Hsl FromColor(Color color)
		{
			double r = ((double)(color.R) / 255.0);
			double g = ((double)(color.G) / 255.0);
			double b = ((double)(color.B) / 255.0);

			double max = System.Math.Max(System.Math.Max(r, g), b);
			double min = System.Math.Min(System.Math.Min(r, g), b);
			double delta = max - min;

			double h, s, l;

			l = (max + min) / 2.0;

			if(max == min)
			{
				h = 0.0;
				s = 0.0;
			}
			else
			{
				if(max == r)
				{
					if(g >= b)
					{
						h = (g - b) / delta;
					}
					else
					{
						h = 6.0 + ((g - b) / delta);
					}
				}
				else if(max == g)
				{
					h = 2.0 + ((b - r) / delta);
				}
				else
				{
					h = 4.0 + ((r - g) / delta);
				}

				h /= 6.0;

				if(h < 0)
				{
					h += 1.0;
				}

				if(l < 0.5)
				{
					s = delta / (max + min);
				}
				else
				{
					s = delta / (2.0 - (max + min));
				}
			}


			return new Hsl(h, s, l);
		}

		public Hsl(double h, double s, double l)
		{
			H = h;
			S = s;
			L = l;
		}

		public Color ToColor(byte a)
		{
			double h = H;
			double s = S;
			double l = L;

			double q;

			if(l < 0.5)
			{
				q = l * (1.0 + s);
			}
			else
			{
				q = l + s - l * s;
			}

			double p = 2.0 * l - q;
			double tc = h;

			return Color.FromArgb(a, (int)getColorComponent(q, p, tc + (1.0 / 3.0)), (int)getColorComponent(q, p, tc), (int)getColorComponent(q, p, tc - (1.0 / 3.0)));
		}

		private static byte getColorComponent(double q, double p, double tc)
		{
			if(tc > 1.0)
			{
				tc--;
			}
			else if(tc < 0.0)
			{
				tc++;
			}

			if(tc < (1.0 / 6.0))
			{
				return (byte)((p + ((q - p) * 6.0) * tc) * 255.0);
			}
			else if(tc < (1.0 / 2.0))
			{
				return (byte)(q * 255.0);
			}
			else if(tc < (2.0 / 3.0))
			{
				return (byte)((p + ((q - p) * 6.0 * ((2.0 / 3.0) - tc))) * 255.0);
			}
			else
			{
				return (byte)(p * 255.0);
			}
		}
	}
}
