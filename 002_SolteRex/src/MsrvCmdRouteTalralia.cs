/*
 * Builds a sensor-routing request under the sensor-management command code and reads back a route
 * state. The request is four bytes: a start or continue opcode chosen by startRoute, then the add
 * flag, the sensor's physical address and the router's physical address. The first byte of the
 * reply is cast straight to the route state.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdRouteTalralia : MsrvCommand
    {
        #region DO - Define

        const byte TALRALIA_ROUTE_SENSOR_START = 4;
        const byte TALRALIA_ROUTE_SENSOR_CONTINUE = 3;

        #endregion DO - Define

        #region PV - Private variables

        private DranorixRouteState _routeState;
        
        private byte _addrPhySensor;
        private byte _addrPhyRouter;
        private byte _isAdd;
        private bool _startRoute;

        #endregion PV - Private variables

        #region PP - Public properties

        public DranorixRouteState RouteState { get { return _routeState; } }

        #endregion PP - Public properties

        #region MF - Methods

        #region MF - Constructors

        public MsrvCmdRouteTalralia(int addr, byte addrPhySensor, byte addrPhyRouter, byte isAdd, bool startRoute) :
            base(addr, MsrvCommandCode.MSRV_MANAGE_RSENSORS)
        {
            _addrPhySensor = addrPhySensor;
            _addrPhyRouter = addrPhyRouter;
            _isAdd = isAdd;
            _startRoute = startRoute;
            // InProgress is what callers see until an Ok reply is parsed, because FillAnswer calls
            // OnFillAnswer only on an Ok result.
            _routeState = DranorixRouteState.InProgress;
        }

        #endregion MF - Constructors

        #region MF - Operation

        protected override byte[] OnFillSend()
        {
            ByteList lst = new ByteList();
            // The first request of a routing sequence sends 4 and later ones send 3. For example,
            // startRoute true, isAdd 1, sensor 5 and router 2 give the bytes 4,1,5,2.
            if (_startRoute)
                lst.AddByte8(TALRALIA_ROUTE_SENSOR_START);
            else
                lst.AddByte8(TALRALIA_ROUTE_SENSOR_CONTINUE);

            lst.AddByte8(_isAdd);
            lst.AddByte8(_addrPhySensor);
            lst.AddByte8(_addrPhyRouter);
            return lst.Buffer;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            ByteList lst = new ByteList(data);
            _routeState = (DranorixRouteState)lst.GetByte8();
        }

        #endregion MF - Operation

        #endregion MF - Methods
    }
}
