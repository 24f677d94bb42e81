/*
 * Static helpers for Unity code: UI alpha fades, clamped percentages, jagged-array bounds checks,
 * file and web loading, file saving, XML serialization, layer assignment, vector parsing and
 * rounding, ping and connectivity checks. The IEnumerator methods are coroutines and only advance
 * when a caller passes them to StartCoroutine or steps them by hand. The download helpers poll a
 * WWW request once per frame and pass the result to the caller's callback rather than returning
 * it. The other members share no state, so they can be called in any order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using GALMEZA.Reusable;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using UnityEngine.UI;
namespace GALMEZA.Patterns
{
	public static class Base
	{
		#region Color
		public static IEnumerator AlphaFade (this Graphic img, float speedPerSecond)
		{
			// A zero speed would never change alpha, so the loop below would run forever; leaving
			// at once avoids that.
			if (speedPerSecond == 0) {
				yield break;
			}

			// The target depends on sign: a positive speed fades in until alpha reaches 0.99, a
			// negative one fades out until it drops to 0.01.
			while (speedPerSecond > 0 ? img.color.a < 0.99f : img.color.a > 0.01f) {
				// Color.black is (0,0,0,1), so only alpha changes; at speed 2, alpha goes from 0
				// to about 1 in roughly half a second.
				img.color += (Color.black * Time.deltaTime * speedPerSecond);
				yield return null;
			}
		}
		#endregion

		#region Percents
		/// <summary>
		/// Min default 0 Max default 100
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="min">Minimum.</param>
		/// <param name="max">Max.</param>
		public static float Percents (this float value, float min = 0, float max = 100)
		{
			// Maps value linearly so that min gives 0 and max gives 1, clamped at both ends; with
			// the defaults, 25 gives 0.25 and 150 gives 1.
			return Mathf.Clamp((value - min) / (max - min), 0, 1);
		}
		#endregion

		/// <summary>
		/// Returns true when any index falls outside. The bounds come from mas, mas[0] and
		/// mas[0][0] only, so the answer holds only if every sub-array has those lengths.
		/// </summary>
		public static bool CheckOutOfRange<T>(this T[][][] mas,int x,int y,int z)
		{
			if (x < 0||z<0||y<0) {
				return true;
			}
			// x is checked against the outer length, z against the middle length and y against the
			// innermost length, in that order.
			if (mas.Length-1<x) {
				return true;
			}
			if ((mas[0]).Length-1<z) {
				return true;
			}
			if (mas[0][0].Length-1<y) {
				return true;
			}
			return false;
		}
		public static IEnumerator GetFileInStreamingAssets (string path, Action<string> fileCallback)
		{
			// Polls the request each frame until it finishes, then passes the text to the callback
			// with no error check.
			WWW www = new WWW(path);
			while (!www.isDone) {
				yield return null;
			}
			fileCallback(www.text);
			yield return null;
		}

		public static void DrawBox (Vector3 position, Vector3 extends, Quaternion rotation, Color color = default(Color))
		{

			// Half the extents, rotated, is the step from the centre to the minimum corner;
			// position minus offset is that corner, and position plus offset is the opposite
			// corner.
			var offset = rotation * extends / 2;

			// Draws the three edges that meet at the minimum corner.
			Debug.DrawLine (rotation * (Vector3.right * extends.x) + (position - offset), position - offset, color);
			Debug.DrawLine (rotation * (Vector3.forward * extends.z) + (position - offset), position - offset, color);
			Debug.DrawLine (rotation * (Vector3.up * extends.y) + (position - offset), position - offset, color);

			// Draws the three edges that meet at the maximum corner, each from the far end of a
			// face diagonal; with the first three, this gives six of the box's twelve edges.
			Debug.DrawLine (rotation * (Vector3.right * extends.x + Vector3.forward * extends.z) + (position - offset), position + offset, color);
			Debug.DrawLine (rotation * (Vector3.forward * extends.z + Vector3.up * extends.y) + (position - offset), position + offset, color);
			Debug.DrawLine (rotation * (Vector3.up * extends.y + Vector3.right * extends.x) + (position - offset), position + offset, color);
		}


		public static IEnumerator GetFileInStreamingAssets (string path, Action<byte[]> fileCallback)
		{
			// Same polling as the text overload, but it hands the callback the raw bytes.
			WWW www = new WWW(path);
			while (!www.isDone) {
				yield return null;
			}
			fileCallback(www.bytes);
			yield return null;
		}

		public static string ToBitString (this BitArray bits)
		{
			var sb = new StringBuilder ();

			// Bit 0 is written first; for ToBitArray(5) on a little-endian platform, the result
			// begins "101" and is 32 characters long.
			for (int i = 0; i < bits.Count; i++) {
				char c = bits [i] ? '1' : '0';
				sb.Append (c);
			}

			return sb.ToString ();
		}
		public static T GetAttribute<T> (Type t)where T : Attribute
		{
			T att = (T)Attribute.GetCustomAttribute (t, typeof(T));
			if (att == null) {
				Debug.Log ("The attribute was not found.");
			} else {
				Debug.Log (att.ToString ());
			}
			// Also looks up MinMaxRange on the same type and logs it; only the result of type T is
			// returned.
			MinMaxRange ext = (MinMaxRange)Attribute.GetCustomAttribute (t, typeof(MinMaxRange));
			if (ext == null) {
				Debug.Log ("The attribute was not found.");
			} else {
				Debug.Log (ext.ToString ());
			}

			return att;
		}

		public static T StringToEnum<T>(string value)
			where T : struct, IConvertible
		{
			if (!typeof(T).IsEnum)
			{
				throw new ArgumentException("<T> must be an enumerated type");
			}

			// Picks the first enum value, in declaration order, whose name contains value as a
			// substring, so "Red" would match "DarkRed" if it came first. If nothing matches, the
			// result is default(T), the value 0.
			return Enum.GetValues(typeof(T))
				.Cast<T>()
				.FirstOrDefault(x => x.ToString().Contains(value));
		}

		public static string InsertSymbol (this string value,char symbol)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			string newword = string.Empty;
			foreach (char c in value)
			{
				// Puts the symbol before every capital letter, including the first: "MyValue" with
				// '_' becomes "_My_Value".
				if (char.IsUpper(c))
				{
					newword += symbol;
				}
				newword += c;
			}
			return newword;
		}


		public static bool CheckInternetConnection ()
		{
			// A synchronous request that blocks the calling thread until a response arrives or an
			// exception is thrown. The environment variable GAME_INTERNET_CHECK_URL points it elsewhere.
			var request = (HttpWebRequest)WebRequest.Create(Environment.GetEnvironmentVariable("GAME_INTERNET_CHECK_URL") ?? "http://www.google.com");

			try
			{

				var response = (HttpWebResponse) request.GetResponse();
				if (response.StatusCode == HttpStatusCode.OK)
				{
					response.Close();
					return true;
				}
				else
				{
					response.Close();
					return false;
				}
			}
			catch (Exception) { 
				return false;
			}

		}

		public static IEnumerator DelayedAction (float time, Action action)
		{
			// WaitForSeconds uses scaled time, so a time scale of zero delays the action
			// indefinitely.
			yield return new WaitForSeconds (time);
			action.Invoke ();
		}
		public static string LoadFile (string path)
		{
			byte[] bytes =new byte[0];
			// Returns null both for a missing file and for an empty one, so callers cannot tell
			// the two apart by the result.
			if(!File.Exists(path))
			{
				Debug.LogError("There is No Downloaded Config");
				return null;
			}
			bytes = File.ReadAllBytes (path);

			if(bytes.Length == 0){
				return null;
			}
			Debug.Log (System.Text.Encoding.Default.GetString(bytes));
			// Decodes with the platform default encoding, so text saved under a different encoding
			// may read back differently.
			return System.Text.Encoding.Default.GetString (bytes);
		}

		public enum SaveMode
		{
			Rewrite
		}

		public static void SaveFile (byte[] data,string path,SaveMode savemode = SaveMode.Rewrite)
		{
			// A path with a folder separator is only logged; no folder is created here.
			bool isContainsFolder = path  .ToList().Contains('/');
			if (isContainsFolder) {

				Debug.Log ("IsContainsFolder "+ path);
			}
			if (savemode == SaveMode.Rewrite) {
				// OpenOrCreate does not truncate, so deleting first keeps a longer old file from
				// leaving trailing bytes after the new data.
				if (File.Exists(path)) {
					File.Delete (path);
				}
			}
			using (Stream SourceStream = new FileStream (path, FileMode.OpenOrCreate)) {
				SourceStream.Write (data, 0, data.Length);
				SourceStream.Close ();
				SourceStream.Dispose ();
			}

		}
		[Obsolete("WRITES WORNG WITH CULTURE")]
		public static void SaveFile (string data,string path,SaveMode savemode = SaveMode.Rewrite)
		{
			bool isContainsFolder = path  .ToList().Contains('/');
			if (isContainsFolder) {

				Debug.Log ("IsContainsFolder "+ path);
			}
			if (savemode == SaveMode.Rewrite) {
				if (File.Exists(path)) {
					File.Delete (path);
				}
			}

			// WriteAllText uses the platform default encoding, which matches the encoding LoadFile
			// reads with.
			File.WriteAllText(path,data,System.Text.Encoding.Default);

		}

		public static void SetLayerRecursive(this GameObject go, int layer)
		{
			go.layer = layer;
			// Recurses through every descendant, not just direct children.
			foreach (Transform child in go.transform)
			{
				child.gameObject.SetLayerRecursive(layer);
			}
		}
		public static void SetLayer(this GameObject go, int layer)
		{
			go.layer = layer;

			var count = go.transform.childCount;
			// Unlike SetLayerRecursive, only direct children are changed; grandchildren keep their
			// layers.
			for (int i = 0; i < count; i++)
			{
				go.transform.GetChild(i).gameObject.layer = layer;
			}
		}
		public static Vector3 ToVector (this string sVector,Vector3 defaultValue = default(Vector3))
		{
			if (string.IsNullOrEmpty(sVector)) {
				Debug.LogError ("Parse Falied Return default");
				return defaultValue;
			}
			// Remove the parentheses
			if (sVector.StartsWith ("(") && sVector.EndsWith (")")) {
				// Accepts the "(x, y, z)" form Vector3.ToString produces, as well as a bare
				// "x,y,z".
				sVector = sVector.Substring(1, sVector.Length-2);
			}

			// split the items
			string[] sArray = sVector.Split (new char[]{ ',' });

			// store as a Vector3
			return new Vector3 (
				float.Parse (sArray [0], System.Globalization.CultureInfo.InvariantCulture),
				float.Parse (sArray [1], System.Globalization.CultureInfo.InvariantCulture),
				float.Parse (sArray [2], System.Globalization.CultureInfo.InvariantCulture));
		}

		public static Vector3 Round(this Vector3 vector,float accuracy = 1f)
		{
			// Snaps each component to the nearest multiple of accuracy: 1.3 with accuracy 0.5
			// gives 2.6, which rounds to 3 and scales to 1.5. Mathf.Round sends exact halves to
			// the even number.
			vector /=accuracy;
			return new Vector3(Mathf.Round(vector.x),Mathf.Round(vector.y),Mathf.Round(vector.z))*accuracy;
		}
		public static Vector3 Clamp(this Vector3 vector, Vector3 min, Vector3 max)
		{
			vector.x = Mathf.Clamp(vector.x, min.x, max.x);
			vector.y = Mathf.Clamp(vector.y, min.y, max.y);
			vector.z = Mathf.Clamp(vector.z, min.z, max.z);
			return vector;
		}
		public static int Round(this int value,int accuracy = 1)
		{
			// Integer division truncates toward zero, so 17 with accuracy 5 gives 15 and -17 gives
			// -15; an accuracy of 0 throws DivideByZeroException.
			value /=accuracy;
			return value*accuracy;
		}
		public static Vector3 Floor(Vector3 vector,float accuracy = 1f)
		{
			vector /=accuracy;
			// The int cast truncates toward zero, so with accuracy 1, -1.5 becomes -1, not -2.
			return new Vector3((int)(vector.x),(int)(vector.y),(int)(vector.z))*accuracy;
		}


		public static class Ping
		{
			public static float GetPing (string adress)
			{
				var ping = new System.Net.NetworkInformation.Ping ();

				// Send is synchronous and blocks until a reply or timeout; RoundtripTime is 0 when
				// the status is not Success.
				PingReply reply = ping.Send (adress);

				var status = reply.Status;
				var adr = reply.Address;
				UnityEngine.Debug.LogWarning (string.Format ("[Ping status : {0}]", status.ToString ()));
				return reply.RoundtripTime;
			}
		}


		public static class XmlSerial
		{
			public static void WriteXml<T> (string filePath, T objectToWrite, bool append = false) where T : new()
			{
				TextWriter writer = null;
				try {

					var serializer = new XmlSerializer (typeof(T));
					// With append set, a second complete XML document is added after the existing
					// content.
					writer = new StreamWriter (filePath, append);
					serializer.Serialize (writer, objectToWrite);
				} finally {
					if (writer != null)
						writer.Close ();
				}
			}

			public static T ReadXml<T> (string filePath) where T : new()
			{
				if (!File.Exists (filePath)) {
					Debug.LogError ("File Not Found : " + filePath);
					// A missing file and a parse failure both give default(T), which is null for
					// reference types.
					return default(T);
				}

				TextReader reader = null;
				try {
					var serializer = new XmlSerializer (typeof(T));
					reader = new StreamReader (filePath);
					// DTD processing is prohibited, so a document containing a DTD throws and
					// falls through to the catch.
					return (T)serializer.Deserialize (XmlReader.Create (reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));

				} catch (Exception ex) {
					Debug.LogError (filePath + ex);
					return default(T);
				} finally {
					if (reader != null)
						reader.Close ();
				}
			}

			/// <summary>
			/// Serialization to string
			/// </summary>
			/// <typeparam name="T"></typeparam>
			/// <param name="obj"></param>
			/// <returns></returns>
			public static string GetXML<T> (T obj)where T : new()
			{
				XmlSerializer xmlser = new XmlSerializer (typeof(T));
				using (StringWriter writer = new StringWriter()) {
					xmlser.Serialize (writer, obj);
					return writer.ToString ();
				}
			}

			/// <summary>
			/// Desirialization from string
			/// </summary>
			/// <typeparam name="T"></typeparam>
			/// <param name="txt"></param>
			/// <returns></returns>
			public static T GetObjectFromXML<T> (string txt) where T : new()
			{
				if (string.IsNullOrEmpty(txt)) {
					// Empty input gives default(T), while a parse failure below gives a new T(),
					// so callers see null and an empty object for different failures.
					return default(T);
				}
				StringReader sr = null;
				try {
			
					XmlSerializer xmlser = new XmlSerializer (typeof(T));
					sr = new StringReader (txt);
					return (T)xmlser.Deserialize (XmlReader.Create (sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
				} catch (Exception ex) {
					Debug.LogError (ex);
					return new T ();
				} finally {
					if (sr != null) {
						sr.Close ();
					}
				}
			}


		}

		public static IEnumerator WWWLoad (string url,Action<float> progress,Action<string> error, Action<string> data)
		{
			// Reports progress every frame while downloading, then exactly one of two outcomes:
			// the error callback, or a progress of 1 followed by the data.
			WWW w = new WWW(url);
			while (!w.isDone) {
				if (progress != null) {
					progress.Invoke (w.progress);
				}
				yield return null;
			}
			if (w.error!= null) {
				Debug.LogError (url+" "+w.error);
				if (error!= null) {
					error.Invoke (w.error);

				}
				w.Dispose ();
				yield break;
			}
			if (progress != null) {
				progress.Invoke (1);

			}
			// data is invoked without a null check, so callers must supply it; progress and error
			// may be null.
			data.Invoke (w.text);
			w.Dispose ();
		}

		public static IEnumerator WWWLoad (string url,Action<float> progress,Action<string> error, Action<byte[]> data)
		{
			WWW w = new WWW(url);
			while (!w.isDone) {
				if (progress != null) {
					progress.Invoke (w.progress);
				}
				yield return null;
			}
			if (w.error!= null) {
				Debug.LogError (url+" "+w.error);
				if (error!= null) {
					error.Invoke (w.error);

				}
				w.Dispose ();
				yield break;
			}
			if (progress != null) {
				progress.Invoke (1);

			}
			data.Invoke (w.bytes);
			w.Dispose ();
		}

		public static BitArray ToBitArray(int value)
		{
			// BitConverter gives four bytes in platform byte order, so the array always has 32
			// bits.
			return new BitArray(BitConverter.GetBytes(value));
		}

		public static BitArray IntToBitArray (this int value)
		{
			return new BitArray(BitConverter.GetBytes(value));
		}


	}
}
