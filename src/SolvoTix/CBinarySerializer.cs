using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolvoTix
{
	/// <summary>
	/// Třída sloužící k serializaci C# a jeho převodu do bytového pole.
	/// Pro čtení ze streamu pro čitelnost a kvůli předcházení přepadů objektů dejte C# Class properties které
	/// budou ze streamu vyděleny do oddělené statické metody.
	/// float -> Get<float>()
	///
	/// </summary>
	public class CBinarySerializer
	{
		public interface IBinaryStreamable
		{
			//Jak se sám uloží.
			void Serialize(BinaryWriter pWriter);
			//Jak se sám nahraje ze streamu.
			void Deserialize(BinaryReader pReader);
		}

		/// <summary>
		/// Pro jednoduchost, znázornjuje data byste v našem filu.
		/// </summary>
		public class CEnemySerializer : IBinaryStreamable
		{
			public int x = 5;

			public SVector3 v = new SVector3(5, 4, 6);

			/// <summary>
			/// Field order here must match Deserialize exactly; the stream holds no names or types,
			/// only raw values.
			/// </summary>
			public void Serialize(BinaryWriter pWriter)
			{
				//Write data in right order
				pWriter.Write(x);

				v.Serialize(pWriter);
			}

			public void Deserialize(BinaryReader pReader)
			{
				//Read in right order
				x = pReader.ReadInt32();
				// Reads three floats in x, y, z order, the same order SVector3.Serialize writes
				// them.
				v = SVector3.GetFromStream(pReader);
			}
		}

		/// <summary>
		/// Struktura dat do tupletů s v3 pozicí.
		/// </summary>
		public struct SVector3: IBinaryStreamable
		{
			public float x;

			public float y;

			public float z;

			public SVector3(float pX, float pY, float pZ)
			{
				x = pX;
				y = pY;
				z = pZ;
			}

			public SVector3(UnityEngine.Vector3 pVector)
			{
				x = pVector.x;
				y = pVector.y;
				z = pVector.z;
			}

			public UnityEngine.Vector3 Vector3
			{
				get { return new UnityEngine.Vector3(x, y, z); }
			}

			public void Serialize(BinaryWriter pWhere)
			{
				pWhere.Write(x);
				pWhere.Write(y);
				pWhere.Write(z);
			}

			public void Deserialize(BinaryReader pReader)
			{
				x = pReader.ReadSingle();
				y = pReader.ReadSingle();
				z = pReader.ReadSingle();
			}

			/// <summary>
			/// Argument evaluation in C# is left to right, so the three reads land in x, y, z in
			/// that order.
			/// </summary>
			static public SVector3 GetFromStream(BinaryReader pReader)
			{
				//Read in right order.
				return new SVector3(pReader.ReadSingle(), pReader.ReadSingle(), pReader.ReadSingle());
			}
		}

		/// <summary>
		/// Zapíše data do streamu.
		/// </summary>
		/// <param name="pToWrite">Uloží data s metodou Serialize v class.</param>
		static public byte[] WriteToStream<T>(List<T> pToWrite)where T : IBinaryStreamable
		{
			MemoryStream mem = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(mem);

			// The leading Int32 count is what ReadFromStream uses to know how many items follow.
			writer.Write(pToWrite.Count);
			foreach(T current in pToWrite)
			{
				current.Serialize(writer);
			}

			// GetBuffer returns the whole internal buffer, which can be longer than the written
			// data; readers stop after count items, so trailing zero bytes are ignored.
			return mem.GetBuffer();
		}

		static public byte[] WriteToStream(List<int> pToWrite)
		{
			MemoryStream mem = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(mem);
			writer.Write(pToWrite.Count);
			foreach(int current in pToWrite)
			{
				writer.Write(current);
			}

			return mem.GetBuffer();
		}

		/// <summary>
		/// Přečte data ze streamu.
		/// Data generic typu musí podporovat IBinaryStreamable a defaultní konstruktor.
		/// </summary>
		/// <param name="pBytes">Bytový stream ze kterého bude vyčítáno.</param>
		/// <typeparam name="T">Data na zápis.</typeparam>
		static public List<T> ReadFromStream<T>(byte[] pBytes)where T : IBinaryStreamable, new()
		{
			MemoryStream mem = new MemoryStream(pBytes);
			BinaryReader reader = new BinaryReader(mem);
			int count = reader.ReadInt32();

			List<T> list = new List<T>(count);
			for(int i = 0; i < count; i++)
			{
				// A new instance per item is why T needs a default constructor; for struct types
				// like SVector3 this is the zeroed value before Deserialize fills it.
				T value = new T();
				value.Deserialize(reader);
				list.Add(value);
			}
			return list;
		}

		/// <summary>
		/// Funkce pro zápis dat z bytového pole.
		/// C# primitivních dat.
		/// </summary>
		/// <param name="pBytes">Bytes.</param>
		static public List<int> ReadFromStream(byte[] pBytes)
		{
			MemoryStream mem = new MemoryStream(pBytes);
			BinaryReader reader = new BinaryReader(mem);
			// A negative count makes the List constructor throw; a count larger than the data
			// makes ReadInt32 throw at end of stream.
			int count = reader.ReadInt32();

			List<int> list = new List<int>(count);
			for(int i = 0; i < count; i++)
			{
				list.Add(reader.ReadInt32());
			}
			return list;
		}
	}
}
