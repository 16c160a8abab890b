/*
 * A plain data holder made only of auto-properties, with no logic; its nullable ints and dates let
 * unset values stay null rather than zero.
 */
using System;

namespace garnoLix
{
	public class ImageDO
	{
		public Guid Image_GUID { get; set; }
		
		public string Filename { get;set; }
			
		/// <summary>
		/// BinData and BlobBinData are separate arrays, and setting one does not fill the other.
		/// </summary>
		public Byte[] BinData { get;set; }
		public string Points { get; set; }
		public DateTime? Updated { get; set; }
		public int? SerRecID { get; set; }
		public string Note { get; set; }
		public string Type { get; set; }
		public string EngID { get; set; }
		public int? CustID_IT { get; set; }
		public int? SiteID_IT { get; set; }
		public string CloudUrl { get; set; }
		public byte[] BlobBinData { get; set; }
		public int? POOrderID { get; set; }
		public int? QuoteHdrId { get; set; }
		public int? QuoteNumber { get; set; }
		public int? ProductID { get; set; }
		public string POOrderRef { get; set; }
		public string CustRef { get; set; }
		public string SiteRef { get; set; }
		public string ServiceRef { get; set; }
		public DateTime? JobScheduledDate { get; set; }
		public string CallType { get; set; }
		public string SiteName { get; set; }

        public bool IsDBStorage { get; set; }


    }
}
