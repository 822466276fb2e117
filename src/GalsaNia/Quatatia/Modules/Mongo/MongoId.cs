/*
 * Wraps a string id with value equality and implicit conversions from string and int, and builds
 * new ids as 24 lowercase hex characters from 12 bytes: 4 timestamp, 3 device, 2 random and 3
 * counter bytes. JSON reading and writing go through MongoIdConverter, so an id is written as its
 * bare string.
 */
using System;
using System.Globalization;
using System.Text;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Mongo {
	[Serializable, JsonObject, JsonConverter(typeof (MongoIdConverter))]
	public class MongoId {
		static readonly System.Random _random = new System.Random();

		readonly string _value;

        
		/// <summary>
		/// Leaves Value null; == against any string then returns false.
		/// </summary>
		public MongoId() {}

		public MongoId(string value) {
			_value = value;
		}

		public string Value {
			get { return _value; }
        }


		/// <summary>
		/// A null id throws ArgumentNullException here; a non-null id yields its Value as is, which
		/// may be null.
		/// </summary>
		public static implicit operator string(MongoId id)
		{
			if (id == null) throw new ArgumentNullException("id");
			return id.Value;
		}

		public static implicit operator MongoId(string id)
		{
			return new MongoId(id);
		}

		/// <summary>
		/// Invariant culture makes an int such as -5 always become "-5", whatever the thread's
		/// number format is.
		/// </summary>
		public static implicit operator MongoId(int id)
		{
			return new MongoId(id.ToString(CultureInfo.InvariantCulture));
		}


		/// <summary>
		/// Compares by string value: a MongoId argument is unwrapped to its Value and a string is
		/// compared directly, so new MongoId("a").Equals("a") is true; any other type, null
		/// included, gives false. This lets List.Contains and dictionary lookups match separate
		/// instances with the same text.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is MongoId) return this == (string)(MongoId)obj;
			if (obj is string) return this == (string)obj;
			return false;
		}

        /// <summary>
        /// Hashes the same string that Equals compares, so equal ids land in the same dictionary
        /// bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
        
        
		/// <summary>
		/// Two nulls are equal and exactly one null is unequal; otherwise the Value strings are
		/// compared ordinally.
		/// </summary>
		public static bool operator ==(MongoId id, string value)
		{
			if (ReferenceEquals(id, null) && ReferenceEquals(value, null)) return true;
			if (ReferenceEquals(id, null) || ReferenceEquals(value, null)) return false;
			return id.Value == value;
		}

		public static bool operator !=(MongoId id, string value)
		{
			return !(id == value);
		}


		/// <summary>
		/// int.MinValue means "not yet seeded"; it lies outside the counter's range, so it never
		/// appears as a real value.
		/// </summary>
		static int _threeByteCounter = int.MinValue;

		/// <summary>
		/// Seeds once from Unity's Random.Range over [-16777215, 16777215), then returns the next
		/// integer on each call, wrapping to -16777215 on reaching 16777215. CreateNew keeps only
		/// the first three bytes, so -1 contributes FF FF FF.
		/// </summary>
		static int GetNext3ByteCount()
		{
			var threeByteLimit = (int)Math.Pow(2, 3 * 8) - 1;
			var negThreeByteLimit = threeByteLimit * -1;
			if (_threeByteCounter == int.MinValue) _threeByteCounter = UnityEngine.Random.Range(negThreeByteLimit, threeByteLimit);

			_threeByteCounter += 1;

			if (_threeByteCounter >= threeByteLimit) _threeByteCounter = negThreeByteLimit; //prevent overflow

			return _threeByteCounter;
		}

		public static MongoId CreateNew() {
			// campatible to http://docs.mongodb.org/manual/reference/object-id/

			// we must use little endian byte order
			var timestampBytes = BitConverter.GetBytes((int)(DateUtils.GetTime() / 1000));
			// Folds every byte from index 3 onward into the first three with XOR, so bytes a b c d
			// e become a^d b^e c and the whole identifier affects the three device bytes.
			var deviceSaltBytes = Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier);
			for (var i = 3; i < deviceSaltBytes.Length; ++i) deviceSaltBytes[i % 3] ^= deviceSaltBytes[i];

			var randomSaltBytes = BitConverter.GetBytes(_random.Next());
			// Next() is non-negative; its four bytes fold into two, b0^b2 and b1^b3.
			for (var i = 2; i < randomSaltBytes.Length; ++i) randomSaltBytes[i % 2] ^= randomSaltBytes[i];

			// BitConverter uses the machine's byte order; on a little-endian host, bytes 0-2 are
			// the counter's low three bytes.
			var threeByteCounterBytes = BitConverter.GetBytes(GetNext3ByteCount());

			var entireId = new byte[12];
			timestampBytes.CopyTo(entireId, 0); //declaration: 4 bytes --> #0-3

			entireId[4 + 0] = deviceSaltBytes[0];
			entireId[4 + 1] = deviceSaltBytes[1];
			entireId[4 + 2] = deviceSaltBytes[2]; //declaration: 3bytes --> #4-6

			entireId[4 + 3 + 0] = randomSaltBytes[0];
			entireId[4 + 3 + 1] = randomSaltBytes[1]; //declaration: 2bytes --> #7-8

			entireId[4 + 3 + 2 + 0] = threeByteCounterBytes[0];
			entireId[4 + 3 + 2 + 1] = threeByteCounterBytes[1];
			entireId[4 + 3 + 2 + 2] = threeByteCounterBytes[2]; //declaration: 3bytes --> #9-11

			// BitConverter.ToString gives dash-separated uppercase pairs such as "5F-0A"; dropping
			// the dashes and lowering the case yields 24 hex characters.
			var hex = BitConverter.ToString(entireId).Replace("-", string.Empty);
			var finalIdHex = hex.ToLower();

			return new MongoId(finalIdHex);
		}
	}
}
