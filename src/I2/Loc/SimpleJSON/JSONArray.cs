/*
 * Implements the array node of a JSON tree over a list of child nodes, with indexing, removal,
 * text output and binary serialization; the JSON helper forwards parsing to JSONNode.Parse.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;


namespace I2.Loc.SimpleJSON
{
    public class JSONArray : JSONNode, IEnumerable
    {
        private List<JSONNode> m_List = new List<JSONNode>();
        public JSONArray ()
        {
        }

        /// <summary>
        /// Reading outside 0..Count-1 returns a JSONLazyCreator tied to this array instead of
        /// throwing. Writing out of range appends, so arr[99] = x on a two-item array puts x at
        /// index 2.
        /// </summary>
        public override JSONNode this [int aIndex] 
        {
            get 
            {
                if (aIndex<0 || aIndex >= m_List.Count)
                    return new JSONLazyCreator (this);
                return m_List[aIndex];
            }
            set 
            {
                if (aIndex<0 || aIndex >= m_List.Count)
                    m_List.Add(value);
                else
                    m_List[aIndex] = value;
            }
        }

        /// <summary>
        /// String keys are ignored: reading gives a lazy creator and setting appends, as Add does.
        /// </summary>
        public override JSONNode this [string aKey] 
        {
            get { return new JSONLazyCreator(this); }
            set { m_List.Add (value); }
        }

        public override int Count 
        {
            get { return m_List.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add (aItem);
        }
        
        public override JSONNode Remove (int aIndex)
        {
            // An out-of-range index returns null without changing the list.
            if (aIndex < 0 || aIndex >= m_List.Count)
                return null;
            JSONNode tmp = m_List[aIndex];
            m_List.RemoveAt(aIndex);
            return tmp;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            // Removes only the first element equal to aNode, and returns aNode whether or not it
            // was found.
            m_List.Remove(aNode);
            return aNode;
        }
        
        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                foreach(JSONNode N in m_List)
                    yield return N;
            }
        }
        public IEnumerator GetEnumerator()
        {
            foreach(JSONNode N in m_List)
                yield return N;
        }
        public override string ToString()
        {
            string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
                // The opening "[ " is two characters, so a longer string means an item was already
                // written and needs a separator.
                if (tmp.Length > 2)
                    tmp += ", ";
                tmp += N.ToString();
            }
            tmp += " ]";
            return tmp;
        }
        public override string ToString(string aPrefix)
        {
            string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
                // The string only exceeds three characters after the first item, so commas go
                // before later items only.
                if (tmp.Length > 3)
                    tmp += ", ";
                tmp += "\n" + aPrefix + "   ";
                tmp += N.ToString(aPrefix + "   ");
            }
            tmp += "\n" + aPrefix + "]";
            return tmp;
        }
        public override void Serialize (System.IO.BinaryWriter aWriter)
        {
            // Writes the Array tag, the child count as a 32-bit int, then each child in order, so
            // a reader knows how many nodes follow.
            aWriter.Write((byte)JSONBinaryTag.Array);
            aWriter.Write(m_List.Count);
            for (int i = 0; i < m_List.Count; i++)
            {
                m_List[i].Serialize(aWriter);
            }
        }
    }
	// End of JSONArray

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
