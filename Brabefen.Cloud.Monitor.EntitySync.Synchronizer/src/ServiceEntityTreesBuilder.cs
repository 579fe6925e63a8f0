/*
 * Builds trees of monitor entities for one app by fetching the entities of each configured type
 * over OData, attaching checksums stored in the database, and then linking the entities into
 * parent and child trees using EntityMembership records. GetEntityTrees runs GetEntities first,
 * which gives a dictionary of nodes keyed by EntityId, and then GetEntityMemberships, which links
 * those nodes and starts a tree at each membership with an empty parent id.
 * BuildEntityTreeNodePaths then walks each tree, derives each child's path from its parent's and
 * registers the child in the tree's node map. Checksum rows that match no fetched entity are
 * deleted from the database along the way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Brabefen.Cloud.Monitor.DataAccess.Interfaces;
using Brabefen.Cloud.Monitor.Entities;
using Brabefen.Cloud.Monitor.EntitySync.Interface;
using Brabefen.Cloud.Monitor.Job.Interfaces;
using Brabefen.Cloud.Monitor.OData.Client;
using Brabefen.Cloud.Monitor.OData.Interfaces;

namespace Brabefen.Cloud.Monitor.EntitySync.Synchronizer
{
    /// <summary>
    /// Provides access to the trees of service entities.
    /// </summary>
    public class ServiceEntityTreesBuilder : IServiceEntityTreesBuilder
    {
        private IConnection connection;
        private Guid appID;
        /// <summary>
        /// Only names that resolve to a class in the Entities assembly and that the synchronizer
        /// reports as supported are fetched; other entries are skipped.
        /// </summary>
        private IList<EntityType> entityTypes;
        private ILog log;
        private string connectionString;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceEntityTreesBuilder"/> class.
        /// </summary>
        /// <param name="connection">OData connection to use.</param>
        /// <param name="appID">AppID to use.</param>
        /// <param name="entityTypes">Entity types to use.</param>
        /// <param name="log">Logger to use.</param>
        /// <param name="connectionString">Database connection string to use.</param>
        public ServiceEntityTreesBuilder(IConnection connection, Guid appID, IList<EntityType> entityTypes, ILog log, string connectionString)
        {
            this.connection = connection;
            this.appID = appID;
            this.entityTypes = entityTypes;
            this.log = log;
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Get the entity trees.
        /// </summary>
        /// <returns>A list of <see cref="IEntityTree"/>.</returns>
        public IList<IEntityTree> GetEntityTrees()
        {
            // Entities must be fetched first, because memberships refer to nodes only through the
            // EntityId keys of this dictionary.
            return this.GetEntityMemberships(this.GetEntities());
        }

        /// <summary>
        /// If the checksum read fails, the error is logged and nodes simply get no checksum. If
        /// fetching entities fails, the error is rethrown wrapped and no dictionary is returned.
        /// </summary>
        private IDictionary<Guid, IEntityTreeNode> GetEntities()
        {
            IDictionary<Guid, IEntityTreeNode> results = new Dictionary<Guid, IEntityTreeNode>();

            // Get checksums from database, and they will be used to determine if we need to push update.
            IDictionary<Guid, EntityDTO> offsets = null;
            try
            {
                // When this read throws, offsets stays null, so the checksum lookup and the later
                // cleanup are both skipped.
                offsets = EntitySynchronizer.GetRepository(this.connectionString)
                    .Select<EntityDTO>()
                    .ToDictionary(entityDTO => entityDTO.EntityId, entityDTO => entityDTO);
            }
            catch (Exception e)
            {
                this.log.Error(string.Format("Exception caught trying to get entity checksums from database.\nException:\n{0}", e));
            }

            // Go through the metadata for entity types, and create EntityTreeNode objects from corresponding entity lists.
            try
            {
                foreach (var entityType in this.entityTypes)
                {
                    // Check whether entity type exists.
                    Type type = Type.GetType(string.Format("Brabefen.Cloud.Monitor.Entities.{0},Brabefen.Cloud.Monitor.Entities", entityType.Type));
                    // Checks the same type name that GetEntitiesByType resolves again by
                    // reflection, so a type name that fails here is never queried.
                    if (type == null || !EntitySynchronizer.Instance.IsEntityTypeSupported(entityType.Type))
                    {
                        continue;
                    }


                    Stopwatch sw = new Stopwatch();
                    this.log.Debug(string.Format("OData call for getting {0} entities was started.", entityType.Type));
                    sw.Start();
                    // Typed as dynamic because the reflection call returns whatever ToEntities
                    // yields for the runtime type, so Count and the enumeration below are bound at
                    // run time.
                    dynamic entitiesByType = this.GetEntitiesByType(entityType);
                    sw.Stop();
                    this.log.Debug(string.Format("OData call for getting {0} {1} entities was finished, and it took {2}.", entitiesByType.Count, entityType.Type, sw.Elapsed));

                    foreach (var entity in entitiesByType)
                    {
                        IEntityTreeNode entityTreeNode = new EntityTreeNode(entity);
                        EntityDTO dto;
                        if (offsets != null && offsets.TryGetValue((entity as MonitorEntity).EntityId, out dto))
                        {
                            entityTreeNode.Checksum = dto.Checksum;
                            // Matched entries are taken out, so afterwards offsets holds only
                            // checksums whose entity was not fetched, and those are deleted below.
                            offsets.Remove((entity as MonitorEntity).EntityId);
                        }

                        // Add throws on a duplicate EntityId, even across different types, and
                        // that throw is rewrapped by the catch below.
                        results.Add((entity as MonitorEntity).EntityId, entityTreeNode);
                    }
                }
            }
            catch (Exception exception)
            {
                throw new Exception("Exception caught trying to get entities from service.", exception);
            }

            // Removed not used offsets from database
            if (offsets != null && offsets.Count > 0)
            {
                // A failed delete is only logged, so the stale rows stay in the database while the
                // build still succeeds.
                try
                {
                    IRepository repository = EntitySynchronizer.GetRepository(this.connectionString);
                    repository.Delete(offsets.Values);
                }
                catch (Exception e)
                {
                    this.log.Error(string.Format("Exception caught trying to delete unnecessary entity checksums from database.\nException:\n{0}", e));
                }
            }

            return results;
        }

        /// <summary>
        /// Calls the generic ToEntities&lt;T&gt; by reflection, with T resolved from the type name.
        /// For example, Type "X" resolves "Brabefen.Cloud.Monitor.Entities.X" in that assembly. The
        /// query is filtered to this app's id and the type's EntityTypeId.
        /// </summary>
        private object GetEntitiesByType(EntityType entityType)
        {
            object entities = null;

            this.connection.Execute(c =>
            {
                entities = typeof(Extensions)
                      .GetMethod("ToEntities")
                      .MakeGenericMethod(Type.GetType(string.Format("Brabefen.Cloud.Monitor.Entities.{0},Brabefen.Cloud.Monitor.Entities", entityType.Type)))
                      .Invoke(null, new object[] { c.For("Entities").Filter(string.Format("AppId eq {0} and EntityType eq {1}", this.appID.ToString(), entityType.EntityTypeId.ToString())).Get().Result });
            });

            return entities;
        }

        private IList<IEntityTree> GetEntityMemberships(IDictionary<Guid, IEntityTreeNode> unlinkedEntities)
        {
            // Getting entity memberships.
            IList<IEntityTree> entityTrees = new List<IEntityTree>();
            IEnumerable<EntityMembership> entityMemberships = null;

            Stopwatch sw = new Stopwatch();
            this.log.Debug("OData call for getting entity memberships was started.");
            sw.Start();
            try
            {
                this.connection.Execute(c =>
                {
                    // Memberships are fetched without an app filter, so entries for entities
                    // outside this app fall through the lookup below.
                    entityMemberships = c.For(typeof(EntityMembership).Name).Get().Result.ToEntities<EntityMembership>();
                });
            }
            catch (Exception exception)
            {
                throw new Exception("Exception caught trying to get EntityMembership data from service.", exception);
            }

            if (entityMemberships == null)
            {
                // Returns the empty list, so the caller gets no trees rather than an exception.
                this.log.Error("A very weird error happened, entityMemberships is null, however OData call did not fail.");
                return entityTrees;
            }
            else
            {
                sw.Stop();
                // Count() enumerates the sequence once here, and the loop below enumerates it
                // again.
                this.log.Debug(string.Format("OData call for getting {0} entity memberships was finished, and it took {1}.", entityMemberships.Count(), sw.Elapsed));

                // Create EntityTreeNode objects based on entity info by defining hierarchical memberships.
                try
                {
                    foreach (var entityMembership in entityMemberships)
                    {
                        IEntityTreeNode child = null;
                        // Unknown entities are skipped, so a membership whose entity was not
                        // fetched adds nothing.
                        if (!unlinkedEntities.TryGetValue(entityMembership.EntityId, out child))
                        {
                            continue;
                        }
                        (child.Entity as MonitorEntity).EntityMemberships.Add(entityMembership);

                        // If entity doesn't have a natural key, then it won't be used.
                        string naturalKey = (child.Entity as MonitorEntity).NaturalKey;
                        // The membership is still recorded on the entity, but the entity is
                        // neither made a root nor linked to a parent.
                        if (string.IsNullOrWhiteSpace(naturalKey))
                        {
                            continue;
                        }

                        // Entities are tree nodes now; they form a tree structure through child and parent links.
                        if (entityMembership.ParentId.Equals(Guid.Empty))
                        {
                            // A root's path holds only its own type and natural key; every
                            // descendant's path is later built on top of this one.
                            child.Path.AddDescendant(child.Entity.EntityType, naturalKey);
                            // Each membership with an empty parent starts its own tree, so an
                            // entity with two such memberships roots two trees.
                            entityTrees.Add(new EntityTree(child));
                        }
                        else
                        {
                            IEntityTreeNode parent = null;
                            // If the parent was not fetched, the child stays unlinked and is left
                            // out of every tree.
                            if (!unlinkedEntities.TryGetValue(entityMembership.ParentId, out parent))
                            {
                                continue;
                            }

                            // If an entity has several parent memberships, Parent keeps the last
                            // one, while the entity is added to the Children of each parent.
                            child.Parent = parent;
                            parent.Children.Add(child);
                        }
                    }

                    foreach (IEntityTree entityTree in entityTrees)
                    {
                        this.BuildEntityTreeNodePaths(entityTree);
                    }

                    return entityTrees;
                }
                catch (Exception exception)
                {
                    throw new Exception("Exception caught trying to link entities got from service.", exception);
                }
            }
        }

        /// <summary>
        /// Called with only the tree to start at its root. This is depth-first, so each node's path
        /// is set before its children read it. The root itself is not added to Nodes here.
        /// </summary>
        private void BuildEntityTreeNodePaths(IEntityTree entityTree, IEntityTreeNode entityTreeNode = null)
        {
            if (entityTreeNode == null)
            {
                entityTreeNode = entityTree.Root;
            }

            // The parent's path is captured as text once and reused as the base for each child.
            string entityTreeNodePath = entityTreeNode.Path.ToString();

            // Build paths of children nodes, and then add them to entity tree's all nodes list.
            foreach (IEntityTreeNode childNode in entityTreeNode.Children)
            {
                // The child's path is first set from the parent's path text and then extended with
                // the child's own type and natural key.
                childNode.Path.FromString(entityTreeNodePath);
                childNode.Path.AddDescendant(childNode.Entity.EntityType, (childNode.Entity as MonitorEntity).NaturalKey);

                // Two children that resolve to the same path make this throw. The catch in
                // GetEntityMemberships wraps the error, and the whole build fails.
                if (entityTree.Nodes.ContainsKey(childNode.Path.ToString()))
                {
                    throw new Exception(string.Format("The entity tree {0} already has an entity tree node with path {1}.", entityTree.Root.Path.ToString(), childNode.Path.ToString()));
                }

                entityTree.Nodes.Add(childNode.Path.ToString(), childNode);

                // Recursing after registering means the path of a grandchild is built from the
                // child's finished path.
                this.BuildEntityTreeNodePaths(entityTree, childNode);
            }
        }
    }
}
