/*
 * Keeps one market depth book in fixed arrays of MaxLevels entries and moves it to and from a
 * MsgStream in the layout above. Reset allocates the arrays, so it must run before SetLevels;
 * FromStream calls it itself. ToStream and FromStream first check the byte size against the level
 * counts, then write or read the bid levels followed by the offer levels through one shared loop
 * each.
 */
namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// The level 2 book of a market depth message: best first, up to MaxLevels bid and offer
    /// levels, each with price and size and, when UsingOrders, the number of orders.
    /// Layout: flags byte (1 = order counts), bid count byte, offer count byte, then per bid and
    /// then per offer level a double price, an int size and, with order counts, an int count.
    /// </summary>
    internal class MarketDepthBook
    {
        public const int MaxLevels = 10;

        public MarketDepthBook(bool useNoOfOrders)
        {
            UsingOrders = useNoOfOrders;
        }

        public bool UsingOrders { get; private set; }
        public byte NoOfBids { get; private set; }
        public byte NoOfOffers { get; private set; }
        public double[] BidsArray { get; private set; }
        public double[] AsksArray { get; private set; }
        public int[] BidSizesArray { get; private set; }
        public int[] AskSizesArray { get; private set; }
        public int[] BidOrdersArray { get; private set; }
        public int[] AskOrdersArray { get; private set; }

        public void Reset()
        {
            NoOfBids = NoOfOffers = 0;
            BidsArray = new double[MaxLevels];
            AsksArray = new double[MaxLevels];
            BidSizesArray = new int[MaxLevels];
            AskSizesArray = new int[MaxLevels];
            BidOrdersArray = new int[MaxLevels];
            AskOrdersArray = new int[MaxLevels];
        }

        /// <summary>
        /// A level takes an 8-byte double price plus a 4-byte int size, which is 12 bytes, and 16
        /// bytes with the 4-byte order count.
        /// </summary>
        private int LevelSize
        {
            get { return UsingOrders ? 16 : 12; }
        }

        public bool ToStream(MsgStream stream, int maxSize)
        {
            // The three header bytes come before the levels. With order counts, 2 bids and 3
            // offers need 3 + 5 * 16 = 83 bytes, so a maxSize of 82 writes nothing.
            if (maxSize < 3 + (NoOfBids + NoOfOffers) * LevelSize)
                return false;
            stream.WriteByte((byte)(UsingOrders ? 1 : 0));
            stream.WriteByte(NoOfBids);
            stream.WriteByte(NoOfOffers);
            WriteLevels(stream, NoOfBids, BidsArray, BidSizesArray, BidOrdersArray);
            WriteLevels(stream, NoOfOffers, AsksArray, AskSizesArray, AskOrdersArray);
            return true;
        }

        public bool FromStream(MsgStream stream, int streamSize)
        {
            if (streamSize < 3)
                return false;
            // Only bit 0 of the flags byte is read, and LevelSize in the size check below already
            // uses this new value.
            UsingOrders = (stream.ReadByte() & 1) != 0;
            byte noOfBids = stream.ReadByte();
            byte noOfOffers = stream.ReadByte();
            // Counts above MaxLevels are refused before any level is read, so ReadLevels never
            // indexes past the 10-entry arrays.
            if (noOfBids > MaxLevels || noOfOffers > MaxLevels || streamSize < 3 + (noOfBids + noOfOffers) * LevelSize)
                return false;
            // Fresh arrays make sure deeper levels of an earlier, larger book do not linger after
            // the new counts.
            Reset();
            NoOfBids = noOfBids;
            NoOfOffers = noOfOffers;
            ReadLevels(stream, NoOfBids, BidsArray, BidSizesArray, BidOrdersArray);
            ReadLevels(stream, NoOfOffers, AsksArray, AskSizesArray, AskOrdersArray);
            return true;
        }

        /// <summary>
        /// Sets one side of the book from its levels, best first.
        /// </summary>
        public void SetLevels(bool bids, double[] prices, int[] sizes, int[] orders)
        {
            // The price count sets the side's level count. CopyTo throws when an array holds more
            // than MaxLevels entries, and a null orders array keeps whatever order counts were
            // already there.
            byte count = (byte)prices.Length;
            if (bids)
                NoOfBids = count;
            else
                NoOfOffers = count;
            prices.CopyTo(bids ? BidsArray : AsksArray, 0);
            sizes.CopyTo(bids ? BidSizesArray : AskSizesArray, 0);
            if (orders != null)
                orders.CopyTo(bids ? BidOrdersArray : AskOrdersArray, 0);
        }

        private void WriteLevels(MsgStream stream, int count, double[] prices, int[] sizes, int[] orders)
        {
            for (int i = 0; i < count; i++)
            {
                stream.WriteDouble(prices[i]);
                stream.WriteInt(sizes[i]);
                // Order counts are written only with UsingOrders, which keeps each level the
                // LevelSize checked in ToStream.
                if (UsingOrders)
                    stream.WriteInt(orders[i]);
            }
        }

        private void ReadLevels(MsgStream stream, int count, double[] prices, int[] sizes, int[] orders)
        {
            for (int i = 0; i < count; i++)
            {
                prices[i] = stream.ReadDouble();
                sizes[i] = stream.ReadInt();
                if (UsingOrders)
                    orders[i] = stream.ReadInt();
            }
        }
    }
}
