/*
 * Describes a flash memory part by page count, page size and a second page size. It derives block
 * count and total bytes from those values; the string constructor copies the matching entry from
 * AT45Table.
 */
namespace SolteRex {
	public class AT45 { 
		private int _id;
		private string _name;
		private int _pageCount;
		private int _pageSize;
		private int _pageSizeBin;

		public int Id { get { return _id; } }
		public string Name { get { return _name; } }		
		public int PageCount { get { return _pageCount; } }
		public int PageSize { get { return _pageSize; } }
		public int PageSizeBin { get { return _pageSizeBin; } }

		public int PagePerBlock { get { return 8; } }
		public int BlockCount { get { return PageCount /  PagePerBlock; } }

		/// <summary>
		/// For 512 pages of 264 bytes, Size is 135168. BlockCount divides the page count by 8 as an
		/// integer, giving 64.
		/// </summary>
		public int Size { get { return (_pageCount * _pageSize); } }
		
		public AT45(int id, string name, int pageCount, int pageSize, int pageSizeBin) {
			_id = id;
			_name = name;
			_pageCount = pageCount;
			_pageSize = pageSize;
			_pageSizeBin = pageSizeBin;
		}

		public AT45(string name) {
			AT45 dev = AT45Table.Get(name);
			_id = dev.Id;
			_name = dev.Name;
			_pageCount = dev.PageCount;
			_pageSize = dev.PageSize;
			_pageSizeBin = dev.PageSizeBin;
		}
		
	}
}
