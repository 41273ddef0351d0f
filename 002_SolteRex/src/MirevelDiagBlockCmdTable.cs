using System;
using System.Collections.Generic;

namespace SolteRex {
    public class MirevelDiagDesc {
        private MirevelDiagBlockTyp _typ;
        private MirevelDiagBlockProp _prop;
        private MsrvCommandDiagCode _command;
        private string _desc;

        public MirevelDiagBlockTyp Typ {
            get { return _typ; }
            set { _typ = value; }
        }

        /// <summary>
        /// Блоки с указанным флагом является точкой завершения приема диагностических данных. К
        /// примеру, если запрошено всего 4 разных блоков диагностических данных, то после передачи четвертого
        /// блока хост должен запросить перечень блоков ответов. При этом если в ответе будет {1,2,3}, то последним
        /// блоком данных на хост точно еще не был передан. Считывание блоков ответов надо продолжить. В случае, если
        /// присутствует блок последний, ответный обмен завершается, несмотря на то, что не все 4 запрошенных блока
        /// данных были переданы, т.е они были расположены после блока, имеющего флаг последний.
        /// 
        /// Последний блок устройство устанавливает в тех случаях, когда достигло предельной длины ответного пакета.
        /// К примеру таким блоком является блок логов
        /// </summary>
        public MirevelDiagBlockProp Prop {
            get { return _prop; }
            set { _prop = value; }
        }

        public MsrvCommandDiagCode Command {
            get { return _command; }
            set { _command = value; }
        }

        public string Desc {
            get { return _desc; }
            set { _desc = value; }
        }
    }

    /// <summary>
    /// Таблица комманд диагностических блоков
    /// </summary>
    public static class MirevelDiagTable {
        private const String XML_PATH = "pack://application:,,,/SLibX;component/Mirevel/Device/Diag/Diag.xml";

        private static List<MirevelDiagDesc> _items;
        public static List<MirevelDiagDesc> Items {
            get { return MirevelDiagTable._items; }
        }

        /// <summary>
        /// Loaded once from the embedded XML when the class is first used. If the load yields null,
        /// every lookup falls back to Unknow or an empty string.
        /// </summary>
        static MirevelDiagTable() {
            MirevelDiagTable._items = (List<SolteRex.MirevelDiagDesc>)Xmler.LoadResource(XML_PATH, typeof(List<MirevelDiagDesc>));
        }

        /// <summary>
        /// Returns the first entry that matches. If two entries share a type, the later one is
        /// ignored.
        /// </summary>
        public static MsrvCommandDiagCode GetCode(MirevelDiagBlockTyp typ) {
            if (MirevelDiagTable.Items != null) {
                foreach (MirevelDiagDesc desc in MirevelDiagTable.Items) {
                    if (desc.Typ == typ) {
                        return desc.Command;
                    }
                }
            }
            return MsrvCommandDiagCode.Unknow;
        }

        //по типу блока находим описание
        public static String GetDesc(MirevelDiagBlockTyp typ) {
            if (MirevelDiagTable.Items != null) {
                foreach (MirevelDiagDesc desc in MirevelDiagTable.Items) {
                    if (desc.Typ == typ) {
                        return desc.Desc;
                    }
                }
            }
            return "";
        }
    }
}
