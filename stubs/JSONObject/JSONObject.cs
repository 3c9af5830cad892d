// Stand-in for the JSONObject class (the free Unity JSON builder, global namespace) that
// MNNetwork.cs builds every server request with: AddField / Add build objects and arrays, and
// ToString writes them as valid JSON (strings escaped, numbers in invariant form). A blank
// JSONObject becomes an object on its first AddField and an array on its first Add. The read side
// (Count, list, keys, str) reads what was built; nothing in the code parses text into it.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public bool b;
    // A number keeps the text it is written as, so ints, longs and floats print exactly.
    private string _number;

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY)
        {
            list = new List<JSONObject>();
            if (t == Type.OBJECT) keys = new List<string>();
        }
    }

    private static JSONObject StringValue(string value)
    {
        if (value == null) return new JSONObject();
        return new JSONObject(Type.STRING) { str = value };
    }

    private static JSONObject NumberValue(string text)
    {
        return new JSONObject(Type.NUMBER) { _number = text };
    }

    private static JSONObject FloatValue(float value)
    {
        // JSON has no NaN or infinity; they are written as null.
        if (float.IsNaN(value) || float.IsInfinity(value)) return new JSONObject();
        return NumberValue(value.ToString("R", CultureInfo.InvariantCulture));
    }

    public int Count
    {
        get { return list == null ? 0 : list.Count; }
    }

    public void Add(string value) { AddItem(StringValue(value)); }
    public void Add(int value) { AddItem(NumberValue(value.ToString(CultureInfo.InvariantCulture))); }
    public void Add(JSONObject value) { AddItem(value ?? new JSONObject()); }

    public void AddField(string name, string value) { AddEntry(name, StringValue(value)); }
    public void AddField(string name, int value) { AddEntry(name, NumberValue(value.ToString(CultureInfo.InvariantCulture))); }
    public void AddField(string name, long value) { AddEntry(name, NumberValue(value.ToString(CultureInfo.InvariantCulture))); }
    public void AddField(string name, float value) { AddEntry(name, FloatValue(value)); }
    public void AddField(string name, bool value) { AddEntry(name, new JSONObject(Type.BOOL) { b = value }); }
    public void AddField(string name, JSONObject value) { AddEntry(name, value ?? new JSONObject()); }

    private void AddItem(JSONObject item)
    {
        if (type == Type.NULL)
        {
            type = Type.ARRAY;
            list = new List<JSONObject>();
        }
        list.Add(item);
    }

    private void AddEntry(string name, JSONObject value)
    {
        if (type == Type.NULL)
        {
            type = Type.OBJECT;
            list = new List<JSONObject>();
            keys = new List<string>();
        }
        keys.Add(name);
        list.Add(value);
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    private void Write(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING:
                WriteString(sb, str);
                break;
            case Type.NUMBER:
                sb.Append(_number);
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
                sb.Append('{');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    WriteString(sb, keys[i]);
                    sb.Append(':');
                    list[i].Write(sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    list[i].Write(sb);
                }
                sb.Append(']');
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    private static void WriteString(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                default:
                    if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }
}
