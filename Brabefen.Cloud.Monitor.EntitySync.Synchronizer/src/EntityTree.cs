/*
 * Keeps a flat, path-keyed index of entity nodes and links them into a parent/child tree as they
 * are submitted, in any order. The constructor registers the root and marks it Created. Each
 * SubmitEntity call can be checked against an optional type tree, then indexes the node, adopts
 * already-indexed direct children, attaches it to an indexed parent and passes on Created status.
 * Index updates and linking run under one lock.
 */
using Brabefen.Cloud.Monitor.EntitySync.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Brabefen.Cloud.Monitor.EntitySync.Synchronizer
{
    public class EntityTree : IEntityTree
    {
        /// <summary>
        /// Keyed by the path's string form, so two paths with the same string collide as
        /// duplicates.
        /// </summary>
        private IDictionary<string, IEntityTreeNode> nodes = new Dictionary<string, IEntityTreeNode>();
        private EntityTreeStatus status = EntityTreeStatus.None;
        private IEntityTypeTree entityTypeTree;
        private object padlock = new object();

        /// <summary>
        /// set of all nodes, keys are calculated from the path of the node
        /// </summary>
        public IDictionary<string, IEntityTreeNode> Nodes
        {
            get { return nodes; }
        }

        public EntityTreeStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        public EntityTree(IEntityTreeNode root, IEntityTypeTree entityTypeTree = null)
        {
            if (root == null)
            {
                throw new ArgumentNullException("The root of the entity tree cannot be null.");
            }

            // The root path itself must follow the type tree, so all later paths can be checked
            // from the same starting type.
            if (entityTypeTree != null && !entityTypeTree.IsValid(root.Path))
            {
                throw new ArgumentException("The root path of the entity tree needs to be built following the type structure of his entity type tree.");
            }

            this.nodes = new Dictionary<string, IEntityTreeNode>();
            this.Root = root;
            this.nodes.Add(root.Path.ToString(), root);
            this.Root.Status = EntityTreeNodeStatus.Created;
            this.entityTypeTree = entityTypeTree;
        }

        public IEntityTreeNode Root { get; }

        public IEntityTypeTree EntityTypeTree
        {
            get { return this.entityTypeTree; }
        }

        /// <summary>
        /// A path rejected by the type tree is dropped silently, while a path already indexed
        /// throws.
        /// </summary>
        public void SubmitEntity(IEntityPath entityPath, Interfaces.IMonitorEntity monitorEntity, bool isRoot = false)
        {
            IEntityTreeNode entityTreeNode = new EntityTreeNode(monitorEntity, isRoot);
            // change to the path of the tree during the merge of the 2 trees.
            entityTreeNode.Path.FromString(entityPath.ToString());

            if (this.entityTypeTree != null && !this.entityTypeTree.IsValid(entityTreeNode.Path))
            {
                return;
            }

            // protect resources!!!
            lock (padlock)
            {
                // stop the submit if it is already there
                if (nodes.ContainsKey(entityTreeNode.Path.ToString()))
                {
                    throw new ArgumentException(String.Format("Entity {0} was already registered", entityTreeNode.Path.ToString()));
                }

                nodes.Add(entityTreeNode.Path.ToString(), entityTreeNode);

                // Children are linked first, so if the status step below runs, the recursive
                // Created update also reaches children submitted before this node.
                AddChildren(entityTreeNode);

                IEntityPath parentPath = new EntityPath();
                parentPath.FromString(entityPath.ToString());

                // remove the last element in the path
                parentPath.Path.RemoveAt(parentPath.Path.Count() - 1);

                IEntityTreeNode parentNode;
                if (nodes.TryGetValue(parentPath.ToString(), out parentNode))
                {
                    parentNode.Children.Add(entityTreeNode);
                    entityTreeNode.Parent = parentNode;

                    // Created spreads down only from a parent that is Created or UpdateCreation.
                    // Otherwise the node keeps the status the node set up.
                    if (entityTreeNode.Parent.Status == EntityTreeNodeStatus.Created ||
                        entityTreeNode.Parent.Status == EntityTreeNodeStatus.UpdateCreation)
                    {
                        entityTreeNode.Status = EntityTreeNodeStatus.Created;
                        SetChildrenStatusRecursively(entityTreeNode, EntityTreeNodeStatus.Created);
                    }
                }
            }
        }

        private void AddChildren(IEntityTreeNode entityTreeNode)
        {
            // form a regex:
            // first the parent path - open brackets to prevent matches of other parents with a similar path
            // than add $ to only match the childs (meaning: ends here)
            string pattern = String.Format("^{0}{1}(.(?!{1}))*$", Regex.Escape(entityTreeNode.Path.ToString()), Regex.Escape("-|-"));
            var children = nodes.Where(entity => Regex.Match(entity.Key, pattern, RegexOptions.IgnoreCase).Success);
            foreach(var iEntity in children)
            {
                entityTreeNode.Children.Add(iEntity.Value);
                iEntity.Value.Parent = entityTreeNode;
            }
        }

        /// <summary>
        /// Sets the status on every descendant, depth first, but not on the node passed in.
        /// </summary>
        public static void SetChildrenStatusRecursively(IEntityTreeNode entityTreeNode, EntityTreeNodeStatus entityTreeNodeStatus)
        {
            foreach (IEntityTreeNode childEntityTreeNode in entityTreeNode.Children)
            {
                childEntityTreeNode.Status = entityTreeNodeStatus;

                SetChildrenStatusRecursively(childEntityTreeNode, entityTreeNodeStatus);
            }
        }
    }
}
