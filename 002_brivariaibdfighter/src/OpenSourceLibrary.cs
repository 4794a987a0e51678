/*
 * Describes one third-party library for display, as two text lines built from its fields.
 */
using System;
using SQLite;
using Xamarin.Forms;

namespace brivaria.ibdfighter
{
	public class OpenSourceLibrary
	{
		public string Name { get; set; }
		public string Version { get; set; }
		public string Author { get; set; }
		public string License { get; set; }
		public string Link { get; set; }

		public string GetLine1
		{
			get
			{
				// An empty Version drops the suffix: Version "" gives "X", and "2" gives "X, v2".
				return (Name + (Version == "" ? "" : ", v" + Version));
			}
		}
		public string GetLine2
		{
			get
			{
				return (Author + ", " + License);
			}
		}
	}
}
