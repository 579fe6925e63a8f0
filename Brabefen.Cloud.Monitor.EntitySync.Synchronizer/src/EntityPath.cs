using System;
using System.Collections.Generic;
using Brabefen.Cloud.Monitor.EntitySync.Interface;

namespace Brabefen.Cloud.Monitor.EntitySync.Synchronizer
{
    /// <summary>
    /// Simple implementation an IEntityPath.  Useful for when working with graphs and you need something
    /// to represent the path through the graph.
    /// </summary>
    public class EntityPath : IEntityPath
    {
        public const string ENTITYDELIMITER = "-|-";
        public const string TYPEANDNAMEDELIMITER = "-+-";

        public EntityPath()
        {
            this.Path = new List<Tuple<int, string>>();
        }
        /// <summary>
        /// A list of tuples that represent the path. Entity type and unique identifier.
        /// </summary>
        public IList<Tuple<int, string>> Path { get; set; }

        /// <summary>
        /// Add entity and key to path at the beginning.
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="entityTreeNodeID"></param>
        /// <returns></returns>
        public IEntityPath AddAncestor(int entityType, string entityTreeNodeID)
        {
            // Index zero is the root end, so ancestors added in turn end up outermost first.
            this.Path.Insert(0, new Tuple<int, string>(entityType, entityTreeNodeID));
            return this;
        }

        /// <summary>
        /// Add entity and key to path at the end.
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="entityTreeNodeID"></param>
        /// <returns></returns>
        public IEntityPath AddDescendant(int entityType, string entityTreeNodeID)
        {
            this.Path.Insert(this.Path.Count, new Tuple<int, string>(entityType, entityTreeNodeID));
            return this;
        }

        /// <summary>
        /// Convert the path into a string representation that can be converted back into an IEntityPath using FromString.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string str = string.Empty;
            foreach (Tuple<int, string> kvp in this.Path)
            {
                // Every pair is prefixed with the entity delimiter, so type 3 with id "a" then
                // type 5 with id "b" gives "-|-3-+-a-|-5-+-b".
                str = str + ENTITYDELIMITER + kvp.Item1 + TYPEANDNAMEDELIMITER + kvp.Item2;
            }
            return str;
        }

        /// <summary>
        /// Load an IEntityPath from a string representation of the path.
        /// </summary>
        /// <param name="pathString"></param>
        public void FromString(string pathString)
        {
            // Clearing first means a parsed string replaces the path rather than appending to it.
            this.Path.Clear();
            // Null, empty or whitespace input leaves the path empty rather than failing.
            if (string.IsNullOrEmpty(pathString) || string.IsNullOrWhiteSpace(pathString))
            {
                return;
            }

            // Empty entries are dropped, so the leading delimiter written by ToString yields no
            // pair and an empty string reads back as an empty path.
            var entityKeyPairs = pathString.Split(new string[] { ENTITYDELIMITER }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string pair in entityKeyPairs)
            {
                string[] splitPair = pair.Split(new string[] { TYPEANDNAMEDELIMITER }, StringSplitOptions.None);
                // Each pair needs a numeric type before the type-and-name delimiter; an id
                // containing either delimiter would not read back as written.
                this.Path.Add(new Tuple<int, string>(Convert.ToInt32(splitPair[0]), splitPair[1]));
            }
        }
    }
}
