/*
 * Holds the values the wizard pages collect, starting from defaults: type A4-02, serial 0, one
 * partition, and two empty user and SIM slots. WizardWindow reads it in CreateDeviceModel and
 * stores the built device in Model.
 */
using SolteRex;

namespace ValsaNex
{
    public class WizardData
    {
        public string DeviceName;
        public MirevelDeviceTyp DeviceTyp;
        public uint Serial;
        public bool IsDetectedDevice;
        public int RazdelCount;
        public IdentTyp Ident;
        public string[] UserNames;
        public string[] UserPhones;
        public string[] SimPhones;
        public string[] SimPins;
        public string[] SimOps;
        public string[] SimUssds;
        public float[] SimBalances;

        public MirevelDeviceModel Model;


        public WizardData()
        {
            DeviceTyp = MirevelDeviceTyp.Mirag_A4_02;
            Serial = 0;
            IsDetectedDevice = false;
            RazdelCount = 1;
            Ident = IdentTyp.Ident;
            // Each array's length sets how many slots CreateDeviceModel copies, so these
            // two-element arrays fill indexes 0 and 1.
            UserNames = new string[] { "", "" };
            UserPhones = new string[] { "", "" };
            SimPhones = new string[] { "", "" };
            SimPins = new string[] { "", "" };
            SimOps = new string[] { "Не указан", "Не указан" };
            SimUssds = new string[] { "", "" };
            SimBalances = new float[] { 0, 0 };

            Model = null;
        }

    }
}
