/*
 * Surfaces forex fields of the inherited PositionInfo, reading them afresh on each access and
 * returning defaults while it is null.
 */
using Dalneza.Mits2.Communication.Clients;
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules {
    internal class ForexOpenPositionData : OpenPositionData {
        /// <summary>
        /// Without position info, each call returns a new ContractParameters rather than null.
        /// </summary>
        public ContractParameters Contract {
            get {
                return (PositionInfo == null)
                    ? new ContractParameters()
                    : base.PositionInfo.Contract;
            }
        }
        public double OpenSwap {
            get {
                return PositionInfo?.OpenSwap ?? 0;
            }
        }
        /// <summary>
        /// When PositionInfo is null this yields DateTime.MinValue.
        /// </summary>
        public DateTime SpotDate {
            get {
                return PositionInfo?.SpotDate ?? default(DateTime);
            }
        }

        protected override void DoReset() {
        }

        protected override void DoUpdate(PositionInfo positionInfo) {
        }
    }
}
