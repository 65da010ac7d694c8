/*
 * NetworkFileParams holds the settings for a file addressed by section plus either a package or a
 * UID. Record is a string-keyed dictionary with typed getters. A missing key gives a default, and
 * a dotted name is resolved through getIRecord, which returns null in this class. Check-list
 * values are strings that store one flag per index as '0' or '1'.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.Compression;
using System.Security.Cryptography;
using Utils;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Linq;

namespace Utils {
	/// <summary>
	/// The fields start with GZip and Crypt false. The package constructor sets both to true by
	/// default, while the UID constructor leaves them false.
	/// </summary>
	public class NetworkFileParams {
		public string PackageTitle= null;
		public string Package= null;
		public string Section= null;
		public string UID= null;
		public string Title = null;
		public string Ext = null;
		public bool GZip=false;
		public bool Crypt=false;
		public string[] CustomCrypt = null;
		public DTime EffectiveDate= null;


		public NetworkFileParams(string section, string package, DTime effdate= null, string title=null,  bool gzip=true, bool crypt=true, string[] customCrypt=null) {
			Section = section;
			Package=package;
			Title = title;
			EffectiveDate = effdate;
			GZip = gzip;
			Crypt = crypt;
			CustomCrypt = customCrypt;
		}

		public NetworkFileParams(string section, string uid) {
			Section = section;
			UID = uid;
		}
	}

	public class Record : Dictionary<string, object>, IRecord {

		public Record(Dictionary<string, object> d) {
			foreach (string k in d.Keys)
				set(k, d[k]);
		}

		public Record() {
		}

		/// <summary>
		/// The arguments are read as alternating key and value pairs. A null array or an odd count
		/// leaves the record empty.
		/// </summary>
		public Record(params object[] pp) {
			if (pp != null && pp.Length % 2 == 0) {
				for (int i = 0; i < pp.Length; i += 2) {
					set(pp[i] as string, pp[i + 1]);
				}
			}
		}

		/// <summary>
		/// Clears the target first, then copies only the keys in forCopy, if given, that are not in
		/// forSkip. Values are assigned, so reference-type values end up shared.
		/// </summary>
		public static void copy(Record from, Record to, string[] forCopy = null, string[] forSkip = null) {
			to.Clear();
			foreach (string k in from.Keys) {
				if (forCopy != null) {
					if (!forCopy.Contains(k))
						continue;
				}
				if (forSkip != null) {
					if (forSkip.Contains(k))
						continue;
				}
				to[k] = from[k];
			}
		}
		
		public virtual  IRecord getIRecord(string member) {
			return null;

		}

		/// <summary>
		/// "a.b.c" splits into "a" and "b.c", and the remainder goes recursively to the nested
		/// record's get. A missing key or a missing nested record gives null.
		/// </summary>
		public object get(string member) {
			int i = member.IndexOf(".");
			if (i < 0)
				return ContainsKey(member) ? this[member] : null;
			string m = member.Substring(0, i);
			string n = member.Substring(i + 1);
			IRecord r = getIRecord(m);
			if (r != null)
				return r.get(n);
			return null;
		}

		public void set(string member, object value) {
			this[member] = value;
		}


		public string[] keys() {
			return Keys.ToArray();
		}
		
		/// <summary>
		/// A missing key or a null value gives def. Any other value goes through Convert.ToUInt32,
		/// which throws on negative or non-numeric input.
		/// </summary>
		public uint getUInt(string member, uint def) {
			object o = get(member);
			if (o == null)
				return def;
			else
				return Convert.ToUInt32(o);
		}
		
		public uint getUInt(string member) {
			return getUInt(member, 0);
		}

		public ulong getULong(string member, ulong def) {
			object o = get(member);
			if (o == null)
				return def;
			else
				return Convert.ToUInt64(o);
		}

		public ulong getULong(string member) {
			return getULong(member, 0);
		}

		public int getInt(string member, int def) {
			object o = get(member);
			if (o == null)
				return def;
			else
				return Convert.ToInt32(o);
		}

		public int getInt(string member) {
			return getInt(member, 0);
		}

		public byte[] getBlob(string member) {
			object o= get(member);
			return (byte[])o;
		}
		/// <summary>
		/// Returns true only when the index is within the string and that character is '1'. For
		/// "0101", index 1 gives true and index 7 gives false.
		/// </summary>
		public bool getCheckListValue(string member, int index) {
			string val = getString(member);
			return val.Length > index && index >= 0 && val[index] == '1';
		}

		public void setCheckListValue(string member, int index, bool val) {
			string oval = getString(member);
			set(member, addCheckListValue(oval, index, val));
		}

		/// <summary>
		/// Pads with '0' up to the index and then replaces that character. For "01", index 3, true:
		/// the value pads to "0100", then "010" plus '1' gives "0101". A negative index returns
		/// null.
		/// </summary>
		public static string addCheckListValue(string value, int index, bool val) {
			if (index >= 0) {
				if (index >= value.Length)
					value = value + new string('0', index - value.Length + 1);
				string s= "";
				if (index > 0)
					s = value.Substring(0, index);
				s = s + (val ? '1' : '0');
				if (index < value.Length - 1)
					s = s + value.Substring(index + 1);

				return s;
			}
			else
				return null;
		}

		public static bool asCheckListValue(object o, int index) {
			string val = asString(o);
			return val.Length > index && index >= 0 && val[index] == '1';
		}

		public string getString(string member) {
			object o = get(member);
			return asString(o);
		}

		/// <summary>
		/// Null becomes "", and any non-string value becomes null through as.
		/// </summary>
		public static string asString(object o) {
			return o == null ? "" : (o as string );
		}

		public static DTime asDate(object val) {
			return val as DTime;
		}

		public DTime getDate(string member) {
			object o = get(member);
			return asDate(o);
		}

		/// <summary>
		/// True only when the value converts to exactly 1, so a bool true counts as true but 2
		/// gives false.
		/// </summary>
		public static bool asBool(object o) {
			return o != null && Convert.ToUInt32(o) == 1;
		}

		public bool getBool(string member) {
			object o = get(member);
			return asBool(o);
		}

		public float getFloat(string member, float def) {
			object o = get(member);
			if (o == null)
				return def;
			else
				return (float)Convert.ToDouble(o);
		}

		public float getFloat(string member) {
			return getFloat(member, 0);
		}

		public double getDouble(string member, double def) {
			object o = get(member);
			if (o == null)
				return def;
			else
				return Convert.ToDouble(o);
		}

		public double getDouble(string member) {
			return getDouble(member, 0);
		}

		/// <summary>
		/// Two nulls are equal. Otherwise the stored value's own Equals decides, so a stored int 1
		/// does not equal a long 1.
		/// </summary>
		public bool equals(string member, object value) {
			if (get(member) == null && value == null)
				return true;
			else if (get(member) != null) {
				return get(member).Equals(value);
			}
			return false;
		}
	}
}
