/*
 * Holds one monitor entity together with its tree links, path, status and an MD5 checksum. The
 * checksum is computed from EntitySynchronizer.Instance.Update(this) when the node is built and
 * again whenever Entity is set.
 */
using Brabefen.Cloud.Monitor.EntitySync.Interface;
using System.Collections.Generic;

namespace Brabefen.Cloud.Monitor.EntitySync.Synchronizer
{
    public class EntityTreeNode : IEntityTreeNode
    {
        private Interfaces.IMonitorEntity entity;
        private string checksum;
        private EntityTreeNodeStatus entityTreeNodeStatus = EntityTreeNodeStatus.None;
        private bool isRoot;

        public EntityTreeNodeStatus Status
        {
            get { return entityTreeNodeStatus; }
            set { entityTreeNodeStatus = value; }
        }
        public IEntityPath Path { get; set; }
        public IEntityTreeNode Parent { get; set; }
        // Containing MonitorEntity
        public Interfaces.IMonitorEntity Entity
        {
            get { return this.entity; }
            // Replacing the entity always recomputes the checksum, whereas setting Checksum
            // directly stores the value as given.
            set { this.entity = value; this.checksum = EntitySynchronizer.CreateMD5(EntitySynchronizer.Instance.Update(this)); }
        }
        public string Checksum
        {
            get
            {
                return this.checksum;
            }
            set
            {
                this.checksum = value;
            }
        }
        public IList<IEntityTreeNode> Children { get; } = new List<IEntityTreeNode>();

        public bool IsRoot {
            get { return this.isRoot; }
        }

        public EntityTreeNode(Interfaces.IMonitorEntity entity, bool isRoot = false)
        {
            // Path is created before the checksum call so Update receives a node with a path,
            // though an empty one. isRoot is still false at that point.
            this.Path = new EntityPath();
            this.entity = entity;
            this.checksum = EntitySynchronizer.CreateMD5(EntitySynchronizer.Instance.Update(this));
            this.isRoot = isRoot;
        }
    }
}
