namespace SolteRex
{
    // класс элемента очереди
    //
    public class MirevelBkgndIoElement
    {
        /// <summary>
        /// One queued background read or write, pairing the operation with the text of the block
        /// field on the form that it applies to.
        /// </summary>
        public DeviceBaseOperation Oper { get; set; }           //системдная операция R/W
        public string StrOper { get; set; }                     //блок операции - поле на форме блока


        //конструктор
        public MirevelBkgndIoElement(DeviceBaseOperation oper, string strOper)
        {
            Oper = oper;
            StrOper = strOper;
        }
    }

}//namespace
