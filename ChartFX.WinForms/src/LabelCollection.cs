/*
 * LabelCollection holds string labels, and can translate caller indexes into positions through the
 * chart's point data. It does this when UseData is set and an ambient is present. Reads return
 * null for any index outside the list. Writes first grow the list with empty strings so the target
 * index exists, then call UpdateText, then store the value. EmptyLabelCollection is a lazily
 * created shared instance that reports zero labels and ignores writes.
 */
namespace ChartFX.WinForms
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel.Design.Serialization;
	using System.Drawing;
	using System.Security;
	using System.Linq;
	using System.Diagnostics.CodeAnalysis;
	using System.ComponentModel.Design;
	using SysaVo.WinForms;
	using SysaVo.WinForms.Internal;
	using Adornments.Internal;

	using ChartFX.WinForms.Adornments;
	using ChartFX.WinForms.Internal;

	internal sealed class LabelCollection: LabelAwareCollection<String>, IRequiresAmbient, ILabelCollection, IList<string>{

		#region Constructors

		public LabelCollection(): this(null) {
		}

		/// <summary>
		/// These repaint flags go to the base class, which receives margin, invalidate, layout and
		/// apply-to-all flags for label changes.
		/// </summary>
		internal LabelCollection(IAmbient ambient)
			: base(ambient, false, RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin | RepaintFlags.BottomMargin | RepaintFlags.Invalidate | RepaintFlags.RecalcLayout | RepaintFlags.ApplyToAll) {

		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// The new ambient is used for the ReloadLegendBox call, so it must not be null.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			Ambient = ambient;
			ambient.ReloadLegendBox();
		}

		#endregion Methods

		#region Properties

		internal bool UseData {
			get { 
				return this.m_useData;
			}
			set {
				this.m_useData = value;
			}
		}

		#endregion Properties

		#region Fields

		private bool m_useData;

		#endregion Fields

		/// <summary>
		/// This adds empty strings until Count reaches index + 1. For example, Count 2 and index 4
		/// add three entries. Nothing is added when index is already below Count.
		/// </summary>
		private void IncreaseToFit(int index){
			for(int count = this.Count, target = index+1; count < target; ++count){
				this.Add(string.Empty);
			}
		}
		
		/// <summary>
		/// Returns null for any index outside the list, checked on the caller's index and again on
		/// the mapped index.
		/// </summary>
		protected override String GetStringItem(int index, bool isUserIndex) {
			if(index < 0 || index >= this.Count){
				return null;
			}
			// Data mapping applies only to user indexes. Because the mapped point index can fall
			// outside the list, it gets its own range check.
			if(m_useData && isUserIndex && Ambient != null){
				index = Ambient.ScaleInfo.m_data.GetPointIndex(index);
				if(index < 0 || index >= this.Count){
					return null;
				}
			}
			return base[index]; 
		}

		protected override void SetStringItem(int index, string value, bool isUserIndex) {

			if(isUserIndex){
				if(index < 0){
					// A negative user index is an encoded position: -1 becomes 0 and -5 becomes 4.
					// That position is then mapped with GetPointIndex, while non-negative indexes
					// use GetPointIndexFromOffset instead.
					index = -(index + 1);
					if(m_useData && Ambient != null){
						index = Ambient.ScaleInfo.m_data.GetPointIndex(index);
					}
				}else if(m_useData && Ambient != null){
					index = Ambient.ScaleInfo.m_data.GetPointIndexFromOffset(index);
				}
			}

			// The list is grown first so that UpdateText and the indexer receive an index that
			// already exists.
			IncreaseToFit(index);
			UpdateText(index, value);
			base[index] = value;
		}

		#region IList<string> Members

		string IList<string>.this[int index] {
			get {
				return this.GetStringItem(index, true);
			}
			set {
				this.SetStringItem(index, value, true);
			}
		}

		#endregion

		protected override void ClearItems() {
			base.ClearItems();
			// ClearCount runs after the items are removed.
			ClearCount();
		}

		#region TArraList

		protected override void PrepareItemBeforeAdding(string item, int index) {
		}

		#endregion
	}

	internal sealed class EmptyLabelCollection : ILabelCollection {
		private static ILabelCollection instance;

		/// <summary>
		/// The instance is created on the first call and returned on every later call.
		/// </summary>
		internal static ILabelCollection GetInstance() {
			if (instance != null) {
				return instance;
			}
			instance = new EmptyLabelCollection();
			return instance;
		}

		int ILabelCollection.Count {
			get {
				return 0;
			}
		}

		int ILabelCollection.CountNotEmpty {
			get {
				return 0;
			}
		}

		Size ILabelCollection.GetTextExtent(IGraphicsEx graphics, Font font, bool option, out bool result) {
			result = false;
			return Size.Empty;
		}

		bool ILabelCollection.IsEmpty {
			get {
				return true;
			}
		}

		/// <summary>
		/// Any index reads as an empty string, and values assigned here are discarded.
		/// </summary>
		string ILabelCollection.this[int index] {
			get {
				return string.Empty;
			}
			set {
			}
		}

		void ILabelCollection.Clear() {
		}
	}
}
