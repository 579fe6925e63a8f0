using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Brabefen.Cloud.Monitor.DataAccess;
using Brabefen.Cloud.Monitor.DataAccess.Interfaces;
using Brabefen.Cloud.Monitor.Entities;
using Brabefen.Cloud.Monitor.EntitySync.Interface;
using Brabefen.Cloud.Monitor.OData.Interfaces;

namespace Brabefen.Cloud.Monitor.EntitySync.Synchronizer
{
    /// <summary>
    /// Pushes the differences between a tree of collected entities and the service's tree with the
    /// same root, and keeps the checksum of what the service holds for each entity in the database
    /// (EntityDTO), so the next run only pushes what changed.
    /// </summary>
    public class EntitySynchronizer
    {
        private const string EntitiesCollection = "Entities";
        private const string MembershipCollection = "EntityMembership";
        private static readonly string[] SetOnEachRun = { "EntityId", "RegisteredDate" };

        private static readonly EntitySynchronizer instance = new EntitySynchronizer();

        private EntitySynchronizer()
        {
            EntityTypes = new List<EntityType>();
        }

        public static EntitySynchronizer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The entity types the service knows (code and type name); only these are synchronized.
        /// </summary>
        public IList<EntityType> EntityTypes { get; set; }

        public static IRepository GetRepository(string connectionString)
        {
            return new RepositoryContextFactory().GetRepositoryContext(DataProvider.SqlServer, new Dictionary<string, object> { { "ConnectionString", connectionString } });
        }

        public static string CreateMD5(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        public bool IsEntityTypeSupported(string entityTypeName)
        {
            return EntityTypes.Any(entityType => entityType.Type == entityTypeName);
        }

        /// <summary>
        /// The content of the node's entity as it goes to the service: its primitive properties in
        /// name order. Left out is what each run sets anew: the entity id, as the collected and the
        /// service copy of an entity carry different ids until they are matched, and a server's
        /// RegisteredDate, which its constructor sets to the time of collection.
        /// </summary>
        public string Update(IEntityTreeNode entityTreeNode)
        {
            var entity = entityTreeNode == null ? null : entityTreeNode.Entity;
            if (entity == null)
            {
                return string.Empty;
            }

            return string.Join("|", entity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.CanRead && property.GetIndexParameters().Length == 0 && !SetOnEachRun.Contains(property.Name) && IsPrimitive(property.PropertyType))
                .OrderBy(property => property.Name, StringComparer.Ordinal)
                .Select(property => property.Name + "=" + Format(property.GetValue(entity))));
        }

        /// <summary>
        /// Pushes what differs between the collected tree and the service's tree (null when the
        /// service holds none yet): entities the service lacks are created with their membership
        /// under their parent, entities whose checksum differs are updated, and service entities no
        /// longer collected are deleted with their memberships. Returns the nodes pushed, each with
        /// its status.
        /// </summary>
        public IList<IEntityTreeNode> Synchronize(IConnection connection, string connectionString, IEntityTree collected, IEntityTree service = null)
        {
            var pushed = new List<IEntityTreeNode>();
            var operations = new Queue<Action<IBatch>>();

            // Parents come first, so a created child's membership names its parent's service id.
            foreach (var node in collected.Nodes.Values.OrderBy(node => node.Path.Path.Count))
            {
                var entity = (MonitorEntity)node.Entity;
                IEntityTreeNode held;
                if (service != null && service.Nodes.TryGetValue(node.Path.ToString(), out held))
                {
                    entity.EntityId = ((MonitorEntity)held.Entity).EntityId;
                    if (node.Checksum == held.Checksum)
                    {
                        node.Status = EntityTreeNodeStatus.None;
                        continue;
                    }
                    node.Status = EntityTreeNodeStatus.Updated;
                    operations.Enqueue(batch => batch.AddOperation(client => client.For(EntitiesCollection).Key(entity.EntityId).Set(entity).PutOnHold()));
                }
                else
                {
                    var parentIsNew = node.Parent == null || node.Parent.Status == EntityTreeNodeStatus.Created || node.Parent.Status == EntityTreeNodeStatus.UpdateCreation;
                    node.Status = parentIsNew ? EntityTreeNodeStatus.Created : EntityTreeNodeStatus.UpdateCreation;
                    var membership = new EntityMembership
                    {
                        EntityMembershipId = Guid.NewGuid(),
                        EntityId = entity.EntityId,
                        ParentId = node.Parent == null ? Guid.Empty : ((MonitorEntity)node.Parent.Entity).EntityId
                    };
                    operations.Enqueue(batch => batch.AddOperation(client => client.For(EntitiesCollection).Set(entity).PostOnHold()));
                    operations.Enqueue(batch => batch.AddOperation(client => client.For(MembershipCollection).Set(membership).PostOnHold()));
                }
                pushed.Add(node);
            }

            if (service != null)
            {
                foreach (var held in service.Nodes.Where(pair => !collected.Nodes.ContainsKey(pair.Key)).Select(pair => pair.Value))
                {
                    held.Status = EntityTreeNodeStatus.Deleted;
                    var entityId = ((MonitorEntity)held.Entity).EntityId;
                    foreach (var membership in ((MonitorEntity)held.Entity).EntityMemberships)
                    {
                        operations.Enqueue(batch => batch.AddOperation(client => client.For(MembershipCollection).Key(membership.EntityMembershipId).DeleteOnHold()));
                    }
                    operations.Enqueue(batch => batch.AddOperation(client => client.For(EntitiesCollection).Key(entityId).DeleteOnHold()));
                    pushed.Add(held);
                }
            }

            connection.ExecuteBatch(operations);

            using (var repository = GetRepository(connectionString))
            {
                foreach (var node in pushed)
                {
                    var entityId = ((MonitorEntity)node.Entity).EntityId;
                    if (node.Status == EntityTreeNodeStatus.Deleted)
                    {
                        repository.Delete<EntityDTO>(entityId);
                        continue;
                    }
                    var stored = repository.Select<EntityDTO>(entityId);
                    if (stored.EntityId == Guid.Empty)
                    {
                        repository.Insert(new EntityDTO { EntityId = entityId, Checksum = node.Checksum });
                    }
                    else
                    {
                        stored.Checksum = node.Checksum;
                        repository.Update(stored);
                    }
                }
            }

            collected.Status = EntityTreeStatus.Synchronized;
            return pushed;
        }

        private static bool IsPrimitive(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid)
                   || type == typeof(DateTime) || type == typeof(DateTimeOffset);
        }

        private static string Format(object value)
        {
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture);
            }
            if (value is DateTimeOffset)
            {
                return ((DateTimeOffset)value).DateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
