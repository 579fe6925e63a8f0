/*
 * Describes which entity types may nest under which, as a tree of type names, where a name can
 * carry a subtype as "type:subtype". IsValid walks an entity path from the root type down, one
 * level per path element. It turns each element's numeric type id into a name through the types
 * registered on EntitySynchronizer.Instance.
 */
using Brabefen.Cloud.Monitor.EntitySync.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brabefen.Cloud.Monitor.EntitySync.Synchronizer
{
    public class EntityTypeTree : IEntityTypeTree
    {
        public const string TYPEANDSUBTYPEDELIMITER = ":";
        private string typeName;
        private readonly IList<IEntityTypeTree> children = null;


        public EntityTypeTree(string typeName, params IEntityTypeTree[] children)
        {
            this.typeName = typeName;

            // A params array always has Length of at least 0, so this copy always runs and
            // Children becomes a read-only list, empty when no children are given.
            if (children.Length >= 0)
            {
                List<IEntityTypeTree> toConvert = new List<IEntityTypeTree>();
                toConvert.AddRange(children);
                this.children = toConvert.ConvertAll(entityTree => (IEntityTypeTree) entityTree).AsReadOnly();
            }
        }

        public EntityTypeTree(string typeName, List<IEntityTypeTree> children = null)
        {
            this.typeName = typeName;

            // Unlike the params form, a null list leaves Children null; IsValid treats null and
            // empty the same, as a leaf.
            if (children != null && children.Count >= 0)
            {
                this.children = children.ConvertAll(entityTypeTree => (IEntityTypeTree)entityTypeTree).AsReadOnly();
            }
        }

        public EntityTypeTree(string typeName, string subTypeName, params IEntityTypeTree[] children) :
            this(String.Format("{0}{1}{2}", typeName, TYPEANDSUBTYPEDELIMITER, subTypeName), children)
        {
        }

        public EntityTypeTree(string typeName, string subTypeName, List<IEntityTypeTree> children = null) :
            this(String.Format("{0}{1}{2}", typeName, TYPEANDSUBTYPEDELIMITER, subTypeName), children)
        {
        }

        public string TypeName {
            get { return typeName; }
        }

        public IList<IEntityTypeTree> Children
        {
            get { return this.children; }
        }

        /// <summary>
        /// An empty path returns true. The first element must match this tree's own type, and each
        /// later element must match a child of the type matched before it.
        /// </summary>
        public bool IsValid(IEntityPath entityPath)
        {
            // Building these dictionaries throws if a type id is registered twice, and later
            // ToDictionary calls throw if two siblings share a TypeName.
            IDictionary<int, string> knownEntityTypes = EntitySynchronizer.Instance.EntityTypes.ToDictionary(
                entityType => entityType.EntityTypeId, entityType => entityType.Type);

            IDictionary<string, IEntityTypeTree> currentChildren = new Dictionary<string, IEntityTypeTree>();
            currentChildren.Add(this.typeName, this);
            foreach (Tuple<int, string> entityPathElement in entityPath.Path)
            {
                string key;
                if (!knownEntityTypes.TryGetValue(entityPathElement.Item1, out key))
                {
                    // we should know the entity type based on the registered ids.
                    return false;
                }

                IEntityTypeTree child = null;
                // The plain type name is tried first, then "type:subtype" using the element's
                // second value. Example: ids 1→Site and 2→Device, with tree Site holding child
                // "Device:Sensor". Path [(1,x),(2,Sensor)] matches Site, fails "Device", matches
                // "Device:Sensor", and returns true.
                if (currentChildren == null || (!currentChildren.TryGetValue(key, out child) &&
                    !currentChildren.TryGetValue(String.Format("{0}{1}{2}", key, TYPEANDSUBTYPEDELIMITER, entityPathElement.Item2), out child)))
                {
                    // the path was mismatching with the children of the previous element.
                    return false;
                }
                if (child.Children != null)
                {
                    currentChildren = child.Children.ToDictionary(child2 => child2.TypeName, child2 => child2);
                }
                else {
                    // A null set here makes any further path element fail the check above.
                    currentChildren = null;
                }
            }

            return true;
        }
    }
}
