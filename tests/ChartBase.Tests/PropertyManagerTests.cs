/*
 * Exercises PropertyManager's per-property set and dirty flags and how writers choose properties
 * from them. It also checks how a tree of containers snapshots and restores those flags. Owner and
 * Leaf save or restore their own manager at a given level and index. Owner then hands its children
 * to a ContainerCollection one level deeper, so the snapshot and the restore must walk the tree in
 * the same order. Further tests cover PropertyChanging, SynchronizeReader and a
 * CollectionContainer holding non-container items.
 */
using System.Collections.Generic;
using System.IO;
using SysaVo.WinForms.Internal;
using Xunit;

namespace ChartBase.Tests
{
	public class PropertyManagerTests
	{
		/// <summary>
		/// A container in the chart's pattern: its own flags, then a nested child, a traceable
		/// collection of children and a plain list wrapped in a CollectionContainer.
		/// </summary>
		sealed class Owner : IPropertyManagerContainer, IPersistable
		{
			/// <summary>
			/// Index 0 is Value. Indexes 1 to 3 are the child, the collection and the list
			/// registered in Containers(). No property is untraced.
			/// </summary>
			public PropertyManager Properties = new PropertyManager(new[] { "Value", "Child", "Items", "List" }, new int[0]);
			public Leaf Child = new Leaf();
			public TraceableCollection<Leaf> Items = new TraceableCollection<Leaf> { new Leaf(), new Leaf() };
			public List<Leaf> List = new List<Leaf> { new Leaf(), new Leaf() };
			int value;

			/// <summary>
			/// Set records flag 0 and returns the value to store.
			/// </summary>
			public int Value { get { return value; } set { this.value = Properties.Set(value, 0); } }

			/// <summary>
			/// Rebuilt on every call, pairing each child with its property index. Wrapping the
			/// plain List in CollectionContainer lets it join the walk.
			/// </summary>
			PropertyManager.ContainerCollection Containers()
			{
				PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(3);
				containers.Add(Child, 1);
				containers.Add(Items, 2);
				containers.Add(new PropertyManager.CollectionContainer<Leaf>(List), 3);
				return containers;
			}

			void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter saved, int level, int index, bool reverse, out bool isSet, out bool isDirty)
			{
				// Own state first, then the children at level + 1 from index 0. The collection
				// accumulates isSet and isDirty through ref, starting from false.
				Properties.SaveState(saved, level, index);
				isSet = isDirty = false;
				Containers().ResolveNestedProperties(ref Properties, saved, level + 1, 0, reverse, ref isSet, ref isDirty);
			}

			void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader saved, int level, int index, bool reverse)
			{
				Properties.RestoreFromState(saved, level, index);
				Containers().RestorePropertyManagers(ref Properties, saved, level + 1, 0, reverse);
			}

			void IPropertyManagerContainer.ResetDirty() { Containers().ResetDirty(ref Properties); }

			void IPropertyManagerContainer.MakeSetDirty() { Containers().MakeSetDirty(ref Properties); }

			void IPersistable.Save(IPersistWriter writer)
			{
				Properties.Save(writer);
				if (Properties.ShouldSerialize(writer, 0))
					writer.Write("Value", value);
			}

			void IPersistable.Load(IPersistReader reader) { }
		}

		sealed class Leaf : IPropertyManagerContainer
		{
			public PropertyManager Properties = new PropertyManager(new[] { "A" }, new int[0]);

			void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter saved, int level, int index, bool reverse, out bool isSet, out bool isDirty)
			{
				Properties.SaveState(saved, level, index);
				// A leaf reports its own flags as the flags of its subtree.
				isSet = Properties.IsAnySet;
				isDirty = Properties.IsAnyDirty;
			}

			void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader saved, int level, int index, bool reverse)
			{
				Properties.RestoreFromState(saved, level, index);
			}

			void IPropertyManagerContainer.ResetDirty() { Properties.ResetDirty(); }

			void IPropertyManagerContainer.MakeSetDirty() { Properties.MakeSetDirty(); }
		}

		[Fact]
		public void SetResetAndResetDirtyTrackFlags()
		{
			// Property 2 is untraced: always set and dirty.
			PropertyManager pm = new PropertyManager(new[] { "A", "B", "C" }, new[] { 2 });
			Assert.False(pm.IsAnyDirty);
			Assert.True(pm.IsSet(2));

			// Set marks both set and dirty. ResetDirty clears dirty but keeps set, except for
			// untraced property 2, which stays dirty.
			pm.Set(0);
			Assert.True(pm.IsSet(0));
			Assert.True(pm.IsDirty(0));

			pm.ResetDirty();
			Assert.False(pm.IsAnyDirty);
			Assert.True(pm.IsSet(0));
			Assert.True(pm.IsDirty(2));

			// Reset clears set and marks dirty.
			pm.Reset(0);
			Assert.False(pm.IsSet(0));
			Assert.True(pm.IsDirty(0));

			pm.ResetDirty();
			pm.Set(1);
			pm.ResetDirty();
			// MakeSetDirty marks only the set properties dirty: 1 is set, while 0 was reset.
			pm.MakeSetDirty();
			Assert.True(pm.IsDirty(1));
			Assert.False(pm.IsDirty(0));
		}

		[Fact]
		public void WriterWritesWhatItsSerializationTypeAsksFor()
		{
			PropertyManager pm = new PropertyManager(new[] { "A", "B" }, new int[0]);
			pm.Set(0);
			pm.ResetDirty();
			// Leaves 0 set but clean and 1 unset but dirty, so each serialization type picks a
			// different property below.
			pm.Reset(1);
			using (PersistBinaryWrite writer = new PersistBinaryWrite(new MemoryStream()))
			{
				writer.SerializationType = SerializationType.SerializeSetProperties;
				Assert.True(pm.ShouldSerialize(writer, 0));
				Assert.False(pm.ShouldSerialize(writer, 1));
				writer.SerializationType = SerializationType.SerializeDirtyProperties;
				Assert.False(pm.ShouldSerialize(writer, 0));
				Assert.True(pm.ShouldSerialize(writer, 1));
				writer.SerializationType = SerializationType.CompatibilityMode;
				Assert.True(pm.ShouldSerialize(writer, 0));
			}
		}

		[Fact]
		public void SetFiresPropertyChangingWithNameAndValue()
		{
			PropertyManager pm = new PropertyManager(new[] { "Color", "Width" }, new int[0]);
			PropertyManagerChangeEventArgs seen = null;
			pm.PropertyChanging += (sender, e) => seen = e;
			// Set returns its argument. The event arguments take the name at index 1 from the
			// constructor list and carry the typed value.
			Assert.Equal(5, pm.Set(5, 1));
			Assert.Equal("Width", seen.PropertyName);
			Assert.Equal(5, ((PropertyManagerChangeEventArgs<int>)seen).Value);
		}

		[Fact]
		public void SaveContainerRestoresTheNestedFlagsAfterWriting()
		{
			Owner owner = new Owner();
			owner.Value = 1;
			owner.Child.Properties.Set(0);
			owner.Items[1].Properties.Set(0);
			owner.List[1].Properties.Set(0);
			((IPropertyManagerContainer)owner).ResetDirty();
			owner.Items[1].Properties.Set(0);
			owner.List[1].Properties.Set(0);

			MemoryStream stream = new MemoryStream();
			MemoryStream saved;
			using (PersistBinaryWrite writer = new PersistBinaryWrite(stream))
			{
				writer.Start(owner, "CFX");
				// Writing may change flags; they are put back from the snapshot.
				saved = PropertyManager.SaveContainer(owner, writer, false);
			}
			Assert.True(saved.Length > 0);

			((IPropertyManagerContainer)owner).ResetDirty();
			Assert.False(owner.Items[1].Properties.IsAnyDirty);

			saved.Position = 0;
			((IPropertyManagerContainer)owner).RestorePropertyManagers(new BinaryReader(saved), 0, 0, false);
			// The snapshot brings back the flags as they were at the save: Child set but clean,
			// Items[1] and List[1] dirty, List[0] untouched.
			Assert.False(owner.Properties.IsDirty(0));
			Assert.False(owner.Child.Properties.IsAnyDirty);
			Assert.True(owner.Child.Properties.IsSet(0));
			Assert.True(owner.Items[1].Properties.IsAnyDirty);
			Assert.True(owner.List[1].Properties.IsAnyDirty);
			Assert.False(owner.List[0].Properties.IsAnyDirty);
		}

		[Fact]
		public void MissingRecordIsNotRestored()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			PropertyManager a = new PropertyManager(new[] { "A" }, new int[0]);
			a.Set(0);
			a.SaveState(writer, 1, 0);
			// Records exist for indexes 0 and 2 at level 1, but none for 1.
			a.SaveState(writer, 1, 2);

			stream.Position = 0;
			BinaryReader reader = new BinaryReader(stream);
			// No record was written for index 1, so the search returns false.
			Assert.False(PropertyManager.SynchronizeReader(reader, 1, 1));
			// The reader stays on the record it stopped at, which is the one asked for next.
			Assert.True(PropertyManager.SynchronizeReader(reader, 1, 2));
		}

		[Fact]
		public void ACollectionSkipsItemsThatAreNotContainers()
		{
			Leaf first = new Leaf(), last = new Leaf();
			// The string is not a container. The walk skips it but still reaches the leaf after
			// it.
			PropertyManager.CollectionContainer<object> container = new PropertyManager.CollectionContainer<object>(new List<object> { first, "note", last });
			last.Properties.Set(0);
			MemoryStream saved = new MemoryStream();
			bool isSet, isDirty;
			container.ResolveNestedProperties(new BinaryWriter(saved), 0, 0, false, out isSet, out isDirty);

			container.ResetDirty();
			Assert.False(last.Properties.IsAnyDirty);
			// Only the set leaf becomes dirty.
			container.MakeSetDirty();
			Assert.True(last.Properties.IsDirty(0));
			container.ResetDirty();

			saved.Position = 0;
			// The snapshot taken while last was dirty restores that flag. first was clean and
			// stays clean.
			container.RestorePropertyManagers(new BinaryReader(saved), 0, 0, false);
			Assert.True(last.Properties.IsDirty(0));
			Assert.False(first.Properties.IsAnyDirty);
		}
	}
}
