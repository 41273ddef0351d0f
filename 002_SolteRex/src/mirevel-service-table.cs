/*
 * Loads service command descriptions once, in the static constructor, from an XML resource. It
 * maps a block type to its command code and description by scanning the list;
 * MirevelServiceBlockBase calls both lookups when each block is built.
 */
namespace SolteRex {
	public class MirevelServiceDesc {
		private MirevelServiceBlockTyp _typ;
		private MirevelServiceBlockProp _prop;
		private MsrvCommandServiceCode _command;
		private string _desc;

		public MirevelServiceBlockTyp Typ {
			get { return _typ; }
			set { _typ = value; }
		}

		public MirevelServiceBlockProp Prop {
			get { return _prop; }
			set { _prop = value; }
		}

		public MsrvCommandServiceCode Command {
			get { return _command; }
			set { _command = value; }
		}

		public string Desc {
			get { return _desc; }
			set { _desc = value; }
		}
	}

	public static class MirevelServiceTable {
		private const string XML_PATH = "pack://application:,,,/SLibX;component/Mirevel/Device/Service/Service.xml";
		static System.Collections.Generic.List<MirevelServiceDesc> _items;

		public static System.Collections.Generic.List<MirevelServiceDesc> Items {
			get { return _items; }
		}

		static MirevelServiceTable() {
			// The cast expects the resource to hold a list of MirevelServiceDesc. This runs on the
			// first use of the class.
			_items = (System.Collections.Generic.List<MirevelServiceDesc>) Xmler.LoadResource(XML_PATH, typeof(System.Collections.Generic.List<MirevelServiceDesc>));
		}

		public static MsrvCommandServiceCode GetCode(MirevelServiceBlockTyp typ) {
			foreach (MirevelServiceDesc o in Items) {
				if (o.Typ == typ) return o.Command;
			}
			// With no matching type the code is Unknow, and GetDesc returns an empty description.
			// With duplicate types the first entry wins.
			return MsrvCommandServiceCode.Unknow;
		}

		public static string GetDesc(MirevelServiceBlockTyp typ) {
			foreach (MirevelServiceDesc o in Items) {
				if (o.Typ == typ) return o.Desc;
			}
			return "";
		}
	}
}
