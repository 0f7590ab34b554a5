/*
 * Rebuilds a PlayerDataObject from a keyed-archive property list. DeserializeBytes hands the bytes
 * to NSCodingDeserializer and expects a Hashtable with a '$objects' table and a '$top' entry
 * holding the root index. It then resolves the root through ReadItem. ReadItem turns one table
 * entry into a .NET value and follows index references recursively: dictionaries become Hashtable,
 * arrays become ArrayList, sets become SerializableSet, and known game class names become new
 * instances whose public fields are filled by reflection. The table and root index live in
 * instance fields that each DeserializeBytes call resets, so calls on one instance must not
 * overlap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

namespace Serializer
{
    public class PlayerDataDeserializer
    {
        /// <summary>
        /// Result of the last DeserializeBytes call; stays null when no player data is found.
        /// </summary>
        PlayerDataObject data;

        /// <summary>
        /// The archive's '$objects' table; every index passed to ReadItem points into it.
        /// </summary>
        ArrayList objectList;

        object rootItem;
        /// <summary>
        /// Sentinel meaning that no '$top' root index was read.
        /// </summary>
        ulong rootItemIndex = 0xffffffffffffffff;

        public PlayerDataDeserializer()
        {
        }

        /// <summary>
        /// Returns null in any of these cases: the archive is not a Hashtable, it has no root, or
        /// the root has no non-empty 'playerData' or 'pd' array whose first element is a
        /// PlayerDataObject.
        /// </summary>
        public PlayerDataObject DeserializeBytes(byte[] bytes)
        {
            // Clears state from a previous call, so a failed parse cannot return old data.
            data = null;
            objectList = null;
            rootItem = null;
            rootItemIndex = 0xffffffffffffffff;
            NSCodingDeserializer ns = new NSCodingDeserializer();
            object o= ns.Deserialize(bytes);
            if (o is Hashtable){
                Hashtable t = (Hashtable)o;
                foreach(DictionaryEntry entry in t){
                    if (entry.Key.ToString()=="$objects"){
                        objectList = (ArrayList)entry.Value;
                    }
                    else if(entry.Key.ToString()=="$top"){
                        Hashtable top = (Hashtable)entry.Value;
                        // The root reference is unboxed as ulong, so the parser has to supply
                        // archive indices as ulong.
                        rootItemIndex = (ulong) top["root"];
                    }
                }
                if (rootItemIndex != 0xffffffffffffffff){
                    rootItem = ReadItem((int)rootItemIndex);
                }
            }
            else{
                // Logs the unexpected top-level type; data stays null.
                Debug.Log("Object is a "+o.GetType().ToString());
            }
            if (rootItem != null && rootItem is Hashtable){
                Hashtable r = (Hashtable)rootItem;
                foreach(DictionaryEntry entry in r){
                    // Either key is accepted; the first one whose array starts with a
                    // PlayerDataObject wins through the break.
                    if (entry.Key.ToString()=="playerData" || entry.Key.ToString()=="pd")
                    {
                        if (entry.Value is ArrayList)
                        {
                            ArrayList al = (ArrayList)entry.Value;
                            // An empty array is skipped, so the other key can still be tried.
                            if (al.Count == 0)
                            {
                                continue;
                            }
                            object item = al[0];
                            if (item is PlayerDataObject)
                            {
                                data = (PlayerDataObject)item;
                                break;
                            }
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Converts objectList[index] to a .NET value. Scalars come back unchanged, and the string
        /// '$null' stands for null. A Hashtable entry is an archived object, described by the class
        /// entry that its '$class' index points to. References inside objects are ulong indices
        /// resolved by calling this method again, so nested values are built depth first.
        /// </summary>
        object ReadItem(int index)
        {
            object entry = objectList[index];
            if (entry is int)
            {
                return (int)entry;
            }
            else if (entry is long)
            {
                return (long)entry;
            }
            else if (entry is string)
            {
                string str = (string)entry;
                if (str == "$null")
                {
                    return null;
                }
                return str;
            }
            else if (entry is bool)
            {
                return (bool)entry;
            }
            else if (entry is Hashtable)
            {
                Hashtable item = (Hashtable)entry;
                ulong classIndex = (ulong)item["$class"];
                object cls = objectList[(int)classIndex];
                // A class reference has to lead to a description table carrying '$classname';
                // anything else turns this object into null.
                if (!(cls is Hashtable))
                {
                    Debug.Log("Error reading plist data, classdata is not Hashtable");
                    return null;
                }
                Hashtable classData = (Hashtable)cls;
                string className = (string)classData["$classname"];
                if (className == "NSDictionary" || className == "NSMutableDictionary")
                {
                    Hashtable result = new Hashtable();
                    // Keys and values are parallel index lists. For example, keys [3,4] with
                    // values [7,8] give the pairs ReadItem(3) to ReadItem(7) and ReadItem(4) to
                    // ReadItem(8).
                    ArrayList keys = (ArrayList)item["NS.keys"];
                    ArrayList values = (ArrayList)item["NS.objects"];
                    // Lists of different lengths make the whole dictionary null rather than
                    // pairing it partially.
                    if (keys.Count != values.Count)
                    {
                        Debug.Log(String.Format("Error reading plist data, cdictionary has {0} keys and {1} values", keys.Count, values.Count));
                        return null;
                    }
                    for (int i = 0; i < keys.Count; i++)
                    {
                        ulong key = (ulong)keys[i];
                        ulong val = (ulong)values[i];
                        // Hashtable.Add throws if two keys resolve to equal values.
                        result.Add(ReadItem((int)key), ReadItem((int)val));
                    }
                    return result;
                }
                else if (className == "NSArray" || className == "NSMutableArray")
                {
                    ArrayList aresult = new ArrayList();
                    ArrayList values = (ArrayList)item["NS.objects"];
                    for (int i = 0; i < values.Count; i++)
                    {
                        ulong val = (ulong)values[i];
                        object resultItem = ReadItem((int)val);
                        aresult.Add(resultItem);
                    }
                    return aresult;
                }
                else if (className == "NSSet" || className == "NSMutableSet")
                {
                    // The first resolved element decides the set's type: a string gives a string
                    // set, anything else gives an int set whose long elements are narrowed to int.
                    object result = null;
                    ArrayList values = (ArrayList)item["NS.objects"];
                    for (int i = 0; i < values.Count; i++)
                    {
                        ulong index1 = (ulong)values[i];
                        object val = ReadItem((int)index1);
                        if (result == null && val is string)
                        {
                            result = new Utils.SerializableSet<string>();
                        }
                        else if (result == null){
                            result = new Utils.SerializableSet<int>();
                        }
                        if (val is string)
                        {
                            ((Utils.SerializableSet<string>)result).Add((string)val);
                        }
                        else if (val is long)
                        {
                            ((Utils.SerializableSet<int>)result).Add((int)(long)val);
                        }
                        else{
                            // Elements that are neither string nor long are logged and left out.
                            Debug.LogError("ArrayItem is "+val.GetType().Name);
                        }

                    }
                    // Stays null for an empty set.
                    return result;
                }
                else if (className == "NSString" || className == "NSMutableString")
                {
                    return (string)item["NS.string"];
                }
                else
                {
                    // Only the class names listed below can be built; MissionEndCondition and
                    // MissionReward map to Mission's nested types.
                    object result = null;
                    if (className == "PlayerDataObject")
                    {
                        result = new PlayerDataObject();
                    }
                    else if (className == "Mission")
                    {
                        result = new Mission();
                    }
                    else if (className == "SaleIAP")
                    {
                        result = new SaleIAP();
                    }
                    else if (className == "RoundSettings")
                    {
                        result = new RoundSettings();
                    }
                    else if (className == "MissionPool")
                    {
                        result = new MissionPool();
                    }
                    else if (className == "Statistics")
                    {
                        result = new Statistics();
                    }
                    else if (className == "PlayerProfile")
                    {
                        result = new PlayerProfile();
                    }
                    else if (className == "MissionEndCondition")
                    {
                        result = new Mission.EndCondition();
                    }
                    else if (className == "MissionReward")
                    {
                        result = new Mission.Reward();
                    }
                    else
                    {
                        // An unknown class yields null, so a field that refers to it keeps its
                        // default.
                        Debug.Log("Error reading plist data, class " + className + " not found");
                        return null;
                    }
                    // Fills each public field by its name from the archived object; archived keys
                    // with no matching field are ignored.
                    FieldInfo[] fields = result.GetType().GetFields();
                    foreach (FieldInfo field in fields)
                    {
                        string name = field.Name;

                        object val = item[name];
                        // A field missing from the archive keeps the value its constructor set.
                        if (val == null)
                        {
                            continue;
                        }
                        // ulong means a reference into objectList; long and double are plain
                        // numbers narrowed to int and float.
                        if (val is ulong)
                        {
                            ulong u = (ulong)val;
                            val = ReadItem((int)u);
                        }
                        else if (val is long)
                        {
                            long l = (long)val;
                            val = (int)l;
                        }
                        else if (val is Double)
                        {
                            double d = (double)val;
                            val = (float)d;
                        }

                        if (val == null)
                        {
                            Debug.Log("Value type: (null) target type: " + field.FieldType.Name);
                        }
                        else
                        {
                            Debug.Log("Value type: " + val.GetType().Name + " target type: " + field.FieldType.Name);
                        }
                        // A double meant for an int field has already become float, so it is
                        // truncated here; for example, 3.7 becomes 3.
                        if (val is Single && field.FieldType == typeof(int))
                        {
                            float f = (float)val;
                            val = (int)f;
                            Debug.Log("Force except single to int32");
                        }
                        Debug.Log("Field name " + name + " in object " + result.GetType().Name);
                        // Containers are matched to the field by the text of its type name. Each
                        // conversion keeps only elements of the expected type, so here only long
                        // elements become ints.
                        if (val is ArrayList && field.FieldType.Name.Contains("SerializableSet"))
                        {
                            Debug.Log("Conversion from ArrayList to SerializableSet<int>");
                            Utils.SerializableSet<int> ss = new Utils.SerializableSet<int>();
                            ArrayList al = (ArrayList)val;
                            foreach (object o in al)
                            {
                                if (o is long)
                                {
                                    long l = (long)o;
                                    ss.Add((int)l);
                                }
                            }
                            val = ss;
                        }
                        else if (val is Hashtable && field.FieldType.Name.Contains("SerializableDictionary"))
                        {
                            Debug.Log("Conversion from Hashtable to SerializableDictionary<int, int>");
                            Utils.SerializableDictionary<int, int> sd = new Utils.SerializableDictionary<int, int>();
                            Hashtable ht = (Hashtable)val;
                            // Every key and value in the table is taken to be a long, and both are
                            // narrowed to int.
                            foreach (long key in ht.Keys)
                            {
                                long value = (long)ht[key];
                                sd.Add((int)key, (int)value);
                            }
                            val = sd;
                        }
                        else if (val is ArrayList && field.FieldType.Name.Contains("EndCondition[]"))
                        {
                            Debug.Log("Conversion from ArrayList to Mission.EndCondition[]");
                            ArrayList al = (ArrayList)val;
                            Mission.EndCondition[] ma = new Mission.EndCondition[al.Count];

                            // Elements of another type leave a null slot, so the array length
                            // still equals the archived count.
                            for (int i = 0; i < al.Count; i++)
                            {
                                object o = al[i];
                                if (o is Mission.EndCondition)
                                {
                                    ma[i] = (Mission.EndCondition)o;
                                }
                            }
                            val = ma;
                        }
                        else if (val is ArrayList && field.FieldType.Name.Contains("Reward[]"))
                        {
                            Debug.Log("Conversion from ArrayList to Mission.Reward[]");
                            ArrayList al = (ArrayList)val;
                            Mission.Reward[] mr = new Mission.Reward[al.Count];

                            for (int i = 0; i < al.Count; i++)
                            {
                                object o = al[i];
                                if (o is Mission.Reward)
                                {
                                    mr[i] = (Mission.Reward)o;
                                }
                            }
                            val = mr;
                        }
                        else if (val is ArrayList && field.FieldType.Name.StartsWith("List"))
                        {
                            Debug.Log("Conversion from ArrayList to List<int>");
                            List<int> li = new List<int>();
                            ArrayList ar = (ArrayList)val;

                            foreach (object o in ar)
                            {
                                if (o is long)
                                {
                                    long l = (long)o;
                                    Debug.Log("Add to list: "+l);
                                    li.Add((int)l);
                                }
                            }
                            val = li;
                        }
                        // Null results, such as unresolved references, leave the field's existing
                        // value in place.
                        if (val != null)
                        {
                            field.SetValue(result, val);
                        }
                    }
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Logs each key=value pair of a table, one line per entry.
        /// </summary>
        void PrintHashtableContents(Hashtable table)
        {
            foreach (DictionaryEntry item in table)
            {
                Debug.Log(String.Format("{0}={1}", item.Key, item.Value));
            }
        }

        /// <summary>
        /// Logs each element's ToString, one line per element.
        /// </summary>
        void PrintListContents(ArrayList list)
        {
            foreach (object ht in list)
            {
                Debug.Log(ht.ToString());
            }
        }
    }
}
