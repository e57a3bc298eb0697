/*
 * Holds greeks and spot/swap quotes for an FX option and derives display values from them. Gamma
 * is scaled by 0.01 times the mid spot, and vega by 0.01. The mid spot is recomputed whenever a
 * spot bid or ask is set. The mid forward is computed only when the swap quotes are set, from the
 * spot values stored at that moment. The Get…Amount methods multiply the derived greeks by a
 * position amount.
 */
namespace Dalneza.FrontEnd.ClientStation
{
    public class ForexOptionInfo : IForexOptionInfo
    {
        private double _delta;
        private double _rawGamma;
        private double _theta;
        private double _rawVega;
        private double _midVol;
        private double _midSpot;
        private double _spotBid;
        private double _spotAsk;
        private double _swapBid;
        private double _swapAsk;
        private double _midForward;

        /// <summary>
        /// The default instance has every input set to NaN, so every derived value is also NaN
        /// until real values are set.
        /// </summary>
        public ForexOptionInfo() : this(double.NaN, double.NaN, double.NaN, double.NaN, double.NaN,
                                        double.NaN, double.NaN, double.NaN, double.NaN)
        {
        }

        public ForexOptionInfo(double delta, double rawGamma, double theta, double rawVega, double midVol,
                               double spotBid, double spotAsk, double swapBid, double swapAsk)
        {
            _delta = delta;
            _rawGamma = rawGamma;
            _theta = theta;
            _rawVega = rawVega;
            _midVol = midVol;
            // Spot must be set before swap because SetSwapBidAsk reads the stored spot bid and
            // ask.
            SetSpotBidAsk(spotBid, spotAsk);
            SetSwapBidAsk(swapBid, swapAsk);
        }

        public double Delta
        {
            get { return _delta; }
        }

        public double Gamma
        {
            // For example, a rawGamma of 2 with a mid spot of 1.5 gives 0.01 × 2 × 1.5 = 0.03.
            get { return 0.01*_rawGamma*_midSpot; }
        }

        public double Theta
        {
            get { return _theta; }
        }

        public double Vega
        {
            // For example, a rawVega of 50 gives 0.5.
            get { return 0.01*_rawVega; }
        }

        public double MidVolatility
        {
            get { return _midVol; }
        }

        public double MidSpot
        {
            get { return _midSpot; }
        }

        public double MidForward
        {
            get { return _midForward; }
        }

        public void SetDelta(double delta)
        {
            _delta = delta;
        }

        public void SetRawGamma(double rawGamma)
        {
            _rawGamma = rawGamma;
        }

        public void SetTheta(double theta)
        {
            _theta = theta;
        }

        public void SetRawVega(double rawVega)
        {
            _rawVega = rawVega;
        }

        public void SetMidVol(double midVol)
        {
            _midVol = midVol;
        }

        public void SetSpotBid(double spotBid)
        {
            _spotBid = spotBid;
            // Only the mid spot is refreshed here. _midForward keeps the value computed by the
            // last SetSwapBidAsk.
            _midSpot = (_spotBid + _spotAsk)/2.0;
        }

        public void SetSpotAsk(double spotAsk)
        {
            _spotAsk = spotAsk;
            _midSpot = (_spotBid + _spotAsk)/2.0;
        }

        public void SetSpotBidAsk(double spotBid, double spotAsk)
        {
            _spotBid = spotBid;
            _spotAsk = spotAsk;
            _midSpot = (_spotBid + _spotAsk)/2.0;
        }

        public void SetSwapBidAsk(double swapBid, double swapAsk)
        {
            _swapBid = swapBid;
            _swapAsk = swapAsk;
            // This equals mid spot plus mid swap. For example, spot 1.10/1.12 and swap 0.02/0.04
            // give (1.10 + 0.02 + 1.12 + 0.04) / 2 = 1.14.
            _midForward = (_spotBid + _swapBid + _spotAsk + _swapAsk)/2.0;
        }

        public double GetDeltaAmount(double amount)
        {
            return Delta*amount;
        }

        public double GetGammaAmount(double amount)
        {
            return Gamma*amount;
        }

        public double GetThetaAmount(double amount)
        {
            return Theta*amount;
        }

        public double GetVegaAmount(double amount)
        {
            return Vega*amount;
        }
    }
}
