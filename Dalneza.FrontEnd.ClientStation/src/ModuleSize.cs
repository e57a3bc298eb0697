/*
 * A small mutable value type for a module's pixel size, compared by width and height together.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The width and height of a module in pixels; Empty (0 x 0) means no size is given.
    /// </summary>
    [Serializable]
    public struct ModuleSize : IEquatable<ModuleSize>
    {
        public static readonly ModuleSize Empty = new ModuleSize(0, 0);

        public ModuleSize(int width, int height)
            : this()
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool IsEmpty
        {
            // Compares with the Empty instance, so only 0 x 0 counts as empty; 0 x 5 does not.
            get { return this == Empty; }
        }

        public bool Equals(ModuleSize other)
        {
            return Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is ModuleSize && Equals((ModuleSize)obj);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 before the XOR keeps swapped sizes apart: 2 x 3 hashes to 794 ^ 3
            // = 793, while 3 x 2 hashes to 1191 ^ 2 = 1189.
            return (Width * 397) ^ Height;
        }

        public static bool operator ==(ModuleSize left, ModuleSize right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ModuleSize left, ModuleSize right)
        {
            return !left.Equals(right);
        }
    }
}
