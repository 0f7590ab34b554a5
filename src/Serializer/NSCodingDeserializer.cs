using System.Collections;
using Claunia.PropertyList;

namespace Serializer
{
    /// <summary>
    /// Reads a property list (the binary plist of an NSKeyedArchiver save) into plain values:
    /// dictionaries become Hashtables, arrays and sets ArrayLists, UIDs (the archive's object
    /// references) ulong, integers long, reals double; strings, booleans, data and dates stay as
    /// they are. The archive's object table is resolved by the caller.
    /// </summary>
    public class NSCodingDeserializer
    {
        public NSCodingDeserializer()
        {
        }

        public object Deserialize(byte[] bytes)
        {
            return ToValue(PropertyListParser.Parse(bytes));
        }

        private static object ToValue(NSObject obj)
        {
            if (obj is NSDictionary)
            {
                Hashtable table = new Hashtable();
                foreach (var entry in (NSDictionary)obj)
                {
                    table[entry.Key] = ToValue(entry.Value);
                }
                return table;
            }
            if (obj is NSArray)
            {
                ArrayList list = new ArrayList();
                foreach (NSObject item in (NSArray)obj)
                {
                    list.Add(ToValue(item));
                }
                return list;
            }
            if (obj is NSSet)
            {
                ArrayList list = new ArrayList();
                foreach (NSObject item in ((NSSet)obj).AllObjects())
                {
                    list.Add(ToValue(item));
                }
                return list;
            }
            if (obj is UID)
            {
                return ((UID)obj).ToUInt64();
            }
            if (obj is NSNumber)
            {
                NSNumber number = (NSNumber)obj;
                if (number.isBoolean())
                {
                    return number.ToBool();
                }
                if (number.isInteger())
                {
                    return number.ToLong();
                }
                return number.ToDouble();
            }
            if (obj is NSString)
            {
                return ((NSString)obj).Content;
            }
            if (obj is NSData)
            {
                return ((NSData)obj).Bytes;
            }
            if (obj is NSDate)
            {
                return ((NSDate)obj).Date;
            }
            return null;
        }
    }
}
