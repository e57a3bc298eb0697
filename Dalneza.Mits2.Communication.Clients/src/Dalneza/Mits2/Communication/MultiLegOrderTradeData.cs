/*
 * Writes a master trade record followed by its legs as length-prefixed blocks, and reads them back
 * in the same layout. The layout is one count byte covering the master plus the legs, then for
 * each block a short byte length and the block's bytes, master first. Reading fills the base
 * fields from the master block and rebuilds Legs only when the master's LinkType is Synthetic.
 */
namespace Dalneza.Mits2.Communication
{
    using System.Collections.Generic;

    public class MultiLegOrderTradeData : TradeData
    {
        public MultiLegOrderTradeData()
        {
            Legs = new List<System.Tuple<TradeData, TradeDataExt>>();
        }

        public List<System.Tuple<TradeData, TradeDataExt>> Legs { get; private set; }

        public override bool ToStream(MsgStream stream)
        {
            if (stream == null)
            {
                throw new System.ArgumentNullException("stream");
            }

            // The master is serialized into its own stream first so its byte length is known
            // before the length prefix is written.
            MsgStream parent = new MsgStream();
            base.ToStream(parent);

            // The count includes the master, so two legs give 3. It is written as a single byte,
            // so 1 + Legs.Count must stay below 256 to read back correctly.
            stream.WriteByte((byte)(1 + Legs.Count));

            stream.WriteShort((short)parent.Length);
            stream.WriteByteArray(parent.ToBytes());

            foreach (System.Tuple<TradeData, TradeDataExt> leg in Legs)
            {
                MsgStream len = new MsgStream();

                TradeData td = leg.Item1;
                TradeDataExt tde = leg.Item2;
                // A leg that carries an extension is written with the two-argument overload. A leg
                // without one uses the plain overload.
                if (tde != null)
                {
                    td.ToStream(len, tde);
                }
                else
                {
                    td.ToStream(len);
                }

                stream.WriteShort((short)len.Length);
                stream.WriteByteArray(len.ToBytes());
            }

            return true;
        }

        public override bool FromStream(MsgStream stream)
        {
            int linkCount = stream.ReadByte(); // Master + Slaves
            // A zero count means no master block follows. The object is left as it was and the
            // call reports success.
            if (linkCount == 0)
            {
                return true;
            }

            short parentSize = stream.ReadShort();
            MsgStream parent = new MsgStream(parentSize);
            parent.WriteByteArray(stream.ReadStream(parentSize));

            // The copied block is rewound so the base reader starts at its first byte and cannot
            // read past the master's bytes.
            parent.Position = 0;
            base.FromStream(parent);

            int legCount = linkCount - 1; // Without Master
            // For any other link type the master fields are already filled but the call returns
            // false. The leg blocks stay unread in the stream and Legs keeps its previous
            // contents.
            if (LinkType != LinkType.Synthetic)
            {
                return false;
            }

            Legs.Clear();

            for (int i = 0; i < legCount; i++)
            {
                TradeData child = new TradeData();

                // Each leg gets a fresh extension object, which the child reader fills through the
                // ref argument.
                TradeDataExt tde = new TradeDataExt();

                short childSize = stream.ReadShort();
                MsgStream childMessage = new MsgStream(childSize);
                childMessage.WriteByteArray(stream.ReadStream(childSize));

                childMessage.Position = 0;
                child.FromStream(childMessage, ref tde);
                Legs.Add(new System.Tuple<TradeData, TradeDataExt>(child, tde));
            }

            return true; 
        }
    }
}
