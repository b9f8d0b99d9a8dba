// Stand-in for the maker's T2 message formats: a packer that writes fields and rows of string
// values into a message body, the unpacker that reads them back, and the answer message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace HSUCF.Communication
{
    public class T2Packer
    {
        private readonly List<string> fields = new List<string>();
        private readonly List<string> values = new List<string>();

        internal byte[] Body { get; private set; }

        public void BeginPack()
        {
            fields.Clear();
            values.Clear();
            Body = null;
        }

        public void AddField(string name, T2PackerFieldType type, int width, int scale)
        {
            fields.Add(name);
        }

        public void AddValue(string value)
        {
            values.Add(value);
        }

        public void EndPack()
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(fields.Count);
                fields.ForEach(writer.Write);
                writer.Write(values.Count);
                foreach (string value in values)
                {
                    writer.Write(value != null);
                    writer.Write(value ?? string.Empty);
                }
            }
            Body = stream.ToArray();
        }
    }

    public interface IT2UnPacker
    {
        bool IsEmpty { get; }
        bool IsEOF { get; }
        string GetStr(string field);
        void Next();
    }

    internal class T2UnPacker : IT2UnPacker
    {
        private readonly string[] fields;
        private readonly string[] values;
        private int row;

        public T2UnPacker(byte[] body)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(body), Encoding.UTF8))
            {
                fields = new string[reader.ReadInt32()];
                for (int i = 0; i < fields.Length; i++)
                {
                    fields[i] = reader.ReadString();
                }
                values = new string[reader.ReadInt32()];
                for (int i = 0; i < values.Length; i++)
                {
                    bool isSet = reader.ReadBoolean();
                    string value = reader.ReadString();
                    values[i] = isSet ? value : null;
                }
            }
        }

        internal string[] Fields
        {
            get { return fields; }
        }

        public bool IsEmpty
        {
            get { return values.Length == 0; }
        }

        public bool IsEOF
        {
            get { return row * fields.Length >= values.Length; }
        }

        public string GetStr(string field)
        {
            int index = Array.IndexOf(fields, field);
            if (index < 0)
            {
                throw new T2UnPackerException("应答中没有字段：" + field);
            }
            return values[row * fields.Length + index];
        }

        public void Next()
        {
            row++;
        }
    }

    public interface IT2ESBMessage
    {
        int ReturnCode { get; }
        int ErrorNo { get; }
        string ErrorInfo { get; }
        byte[] MsgBody { get; }
    }

    internal class T2Message : IT2ESBMessage
    {
        public T2Message(int errorNo, string errorInfo, byte[] body)
        {
            ErrorNo = errorNo;
            ErrorInfo = errorInfo;
            MsgBody = body;
        }

        public int ReturnCode
        {
            get { return 0; }
        }

        public int ErrorNo { get; private set; }

        public string ErrorInfo { get; private set; }

        public byte[] MsgBody { get; private set; }
    }
}
