using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ChartFX.WinForms;
using ChartFX.WinForms.Annotation;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;
using Xunit;

namespace ChartAdornments.Tests
{
	public class AnnotationTests
	{
		/// <summary>
		/// Builds one series of five points with the values 10, 20, 30, 40 and 50, so point 2 holds
		/// 30 for the attach tests, and adds the annotations as a chart extension.
		/// </summary>
		static Chart CreateChart(out Annotations annotations)
		{
			Chart chart = ChartFixture.Create();
			chart.Data.Series = 1;
			chart.Data.Points = 5;
			// The values are 10 * (i + 1): point 0 is 10 and point 4 is 50.
			for (int i = 0; i < 5; i++)
				chart.Data[0, i] = 10 * (i + 1);
			annotations = new Annotations();
			chart.Extensions.Add(annotations);
			return chart;
		}

		/// <summary>
		/// Each call appends to the list, so an annotation added later lies above the earlier ones
		/// for painting and hit testing.
		/// </summary>
		static T Add<T>(Annotations annotations, Rectangle bounds, Color color) where T : AnnotationObject, new()
		{
			T item = new T();
			item.Bounds = bounds;
			item.Color = color;
			annotations.List.Add(item);
			return item;
		}

		/// <summary>
		/// Drives the extension through IMouseX the way the chart would, with one click and no
		/// wheel delta; any word other than "down" or "move" counts as a mouse up.
		/// </summary>
		static void Mouse(Annotations annotations, string what, int x, int y, MouseButtons button = MouseButtons.Left)
		{
			IMouseX mouse = annotations;
			MouseEventArgs e = new MouseEventArgs(button, 1, x, y, 0);
			if (what == "down")
				mouse.MouseDown(e);
			else if (what == "move")
				mouse.MouseMove(e);
			else
				mouse.MouseUp(e);
		}

		/// <summary>
		/// A single move carries the whole offset, so the drag's result depends only on its start
		/// and end points.
		/// </summary>
		static void Drag(Annotations annotations, Point from, Point to)
		{
			Mouse(annotations, "down", from.X, from.Y);
			Mouse(annotations, "move", to.X, to.Y);
			Mouse(annotations, "up", to.X, to.Y);
		}

		/// <summary>
		/// The chart paints its extensions after the series, which an unkeyed chart leaves out (its
		/// notice shows instead): this runs that paint stage of the extension on a white bitmap.
		/// </summary>
		static Bitmap PaintAfter(Chart chart, Annotations annotations)
		{
			// A white background keeps every colour check from matching the bitmap's own fill.
			Bitmap bitmap = new Bitmap(chart.Width, chart.Height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.White);
				((IPaintX)annotations).PaintAfter(new GraphicsEx(g, false), chart.ChartAreaRectangle, false, 0, 0);
			}
			return bitmap;
		}

		/// <summary>
		/// A sub-id of -1 is for commands without sub-items; the colour commands pass a palette
		/// index instead.
		/// </summary>
		static void Click(Annotations annotations, AnnCommandID id, int subId = -1)
		{
			ChartFixture.Click(annotations.ToolBar.Commands, annotations.ToolBar, (int)id, subId);
		}

		// ~ paint, attach, move and resize, hit test ------------------------------------------

		[Fact]
		public void AnnotationsPaintAtTheirBounds()
		{
			Annotations annotations;
			using (Chart chart = CreateChart(out annotations))
			{
				Add<AnnotationRectangle>(annotations, new Rectangle(60, 60, 40, 30), Color.Red);
				Add<AnnotationCircle>(annotations, new Rectangle(150, 60, 40, 40), Color.Blue);
				AnnotationRectangle member1 = new AnnotationRectangle { Bounds = new Rectangle(250, 60, 20, 20), Color = Color.Lime };
				AnnotationRectangle member2 = new AnnotationRectangle { Bounds = new Rectangle(290, 100, 20, 20), Color = Color.Lime };
				// The group's bounds span 250..310 by 60..120, but its members cover only two 20
				// by 20 squares inside that span.
				annotations.List.Add(new AnnotationGroup(new AnnotationObject[] { member1, member2 }));
				// Behind the unkeyed licence the chart area shows the notice, not the annotations.
				using (Bitmap bitmap = ChartFixture.Render(chart))
					Assert.False(ChartFixture.IsNear(bitmap.GetPixel(80, 75), Color.Red));
				using (Bitmap bitmap = PaintAfter(chart, annotations))
				{
					// 80,75 is the middle of the red rectangle: 60 + 20 and 60 + 15.
					Assert.True(ChartFixture.IsNear(bitmap.GetPixel(80, 75), Color.Red), bitmap.GetPixel(80, 75).ToString());
					// 170,80 is the circle's centre.
					Assert.True(ChartFixture.IsNear(bitmap.GetPixel(170, 80), Color.Blue));
					// The circle leaves the corners of its bounds to the chart.
					Assert.False(ChartFixture.IsNear(bitmap.GetPixel(152, 62), Color.Blue));
					Assert.True(ChartFixture.IsNear(bitmap.GetPixel(260, 70), Color.Lime));
					Assert.True(ChartFixture.IsNear(bitmap.GetPixel(300, 110), Color.Lime));
					// 280,90 lies inside the group's bounds but in neither member, so a group
					// paints only its members.
					Assert.False(ChartFixture.IsNear(bitmap.GetPixel(280, 90), Color.Lime));
				}
			}
		}

		[Fact]
		public void AnchoredAnnotationSitsOnItsDataPoint()
		{
			Annotations annotations;
			using (Chart chart = CreateChart(out annotations))
			{
				AnnotationRectangle item = Add<AnnotationRectangle>(annotations, new Rectangle(0, 0, 20, 10), Color.Red);
				item.Attach(2, 30);
				// Rendering lays out the axes, so ValueToPixel and the attached bounds are read
				// only after it.
				ChartFixture.Render(chart).Dispose();
				Point point = new Point(chart.AxisX.ValueToPixel(2), chart.AxisY.ValueToPixel(30));
				Assert.True(item.IsAttached);
				// With the default alignment the box is centred on the point: a 20 by 10 box
				// starts 10 left of it and 5 above it.
				Assert.Equal(new Rectangle(point.X - 10, point.Y - 5, 20, 10), item.Bounds);

				// Near puts the left edge on the point, and Far puts the bottom edge on it, so the
				// top is 10 above.
				item.HorizontalAlignment = StringAlignment.Near;
				item.VerticalAlignment = StringAlignment.Far;
				Assert.Equal(new Rectangle(point.X, point.Y - 10, 20, 10), item.Bounds);
			}
		}

		[Fact]
		public void ElasticAnnotationStretchesWithTheAxis()
		{
			Annotations annotations;
			using (Chart chart = CreateChart(out annotations))
			{
				// The bounds start empty, so every part of them comes from the attach.
				AnnotationRectangle item = Add<AnnotationRectangle>(annotations, Rectangle.Empty, Color.Red);
				// Corners at data (1, 40) and (3, 20); pixel Y grows downward, so ValueToPixel(20)
				// - ValueToPixel(40) is the positive height.
				item.Attach(1, 40, 3, 20);
				ChartFixture.Render(chart).Dispose();
				int width = item.Bounds.Width;
				Assert.Equal(chart.AxisX.ValueToPixel(3) - chart.AxisX.ValueToPixel(1), width);

				// Only the Y scale changes, so the width must stay the same while the height
				// follows the new scale.
				chart.AxisY.Max = 200;
				ChartFixture.Render(chart).Dispose();
				// The height is checked after both a render and the extension's paint stage at the
				// new scale.
				PaintAfter(chart, annotations).Dispose();
				Assert.Equal(width, item.Bounds.Width);
				Assert.Equal(chart.AxisY.ValueToPixel(20) - chart.AxisY.ValueToPixel(40), item.Bounds.Height);
			}
		}

		[Fact]
		public void MouseMovesAndResizesTheSelection()
		{
			Annotations annotations;
			using (Chart chart = CreateChart(out annotations))
			{
				// The mouse handlers act only with the UI enabled.
				annotations.EnableUI = true;
				AnnotationRectangle item = Add<AnnotationRectangle>(annotations, new Rectangle(100, 100, 40, 20), Color.Red);

				// Grabbing inside at 120,110 and moving by (+10, +5) shifts the bounds from
				// 100,100 to 110,105 and selects the item.
				Drag(annotations, new Point(120, 110), new Point(130, 115));
				Assert.Equal(new Rectangle(110, 105, 40, 20), item.Bounds);
				Assert.Same(item, annotations.List.Selection[0]);

				// Selected, its right edge resizes it.
				Drag(annotations, new Point(150, 115), new Point(170, 115));
				Assert.Equal(new Rectangle(110, 105, 60, 20), item.Bounds);
			}
		}

		[Fact]
		public void DrawingToolAddsTheNewTypeWhereDragged()
		{
			Annotations annotations;
			using (Chart chart = CreateChart(out annotations))
			{
				annotations.EnableUI = true;
				// A drag over empty space creates this type in DefaultColor: 50,60 to 90,100 gives
				// a 40 by 40 box.
				annotations.List.NewObjectType = typeof(AnnotationCircle);
				annotations.List.DefaultColor = Color.Yellow;
				Drag(annotations, new Point(50, 60), new Point(90, 100));
				AnnotationObject item = Assert.Single(annotations.List);
				Assert.IsType<AnnotationCircle>(item);
				Assert.Equal(new Rectangle(50, 60, 40, 40), item.Bounds);
				Assert.Equal(Color.Yellow, item.Color);
			}
		}

		[Fact]
		public void HitTestFindsTheTopmostAnnotation()
		{
			// Hit testing needs only the list, not a chart.
			Annotations annotations = new Annotations();
			AnnotationRectangle below = Add<AnnotationRectangle>(annotations, new Rectangle(0, 0, 50, 50), Color.Red);
			AnnotationRectangle above = Add<AnnotationRectangle>(annotations, new Rectangle(25, 25, 50, 50), Color.Blue);
			HitFlag flag = HitFlag.NoHit;
			// Both rectangles cover 30,30; the one added last is on top and wins.
			Assert.Same(above, annotations.List.HitTest(new Point(30, 30), ref flag));
			Assert.Equal(HitFlag.Inside, flag);
			Assert.Same(below, annotations.List.HitTest(new Point(10, 10), ref flag));
			// A miss returns null and sets the flag back to NoHit, even though the flag held
			// Inside before.
			Assert.Null(annotations.List.HitTest(new Point(90, 90), ref flag));
			Assert.Equal(HitFlag.NoHit, flag);

			// Hidden annotations are skipped, so the one beneath is hit.
			above.Visible = false;
			Assert.Same(below, annotations.List.HitTest(new Point(30, 30), ref flag));
		}

		[Fact]
		public void EdgesHitOnlyOnASelectedEditableAnnotation()
		{
			Annotations annotations = new Annotations();
			AnnotationRectangle item = Add<AnnotationRectangle>(annotations, new Rectangle(10, 10, 50, 50), Color.Red);
			HitFlag flag = HitFlag.NoHit;
			// 59,59 is the last pixel inside 10..60; while the item is unselected it counts only
			// as Inside.
			annotations.List.HitTest(new Point(59, 59), ref flag);
			Assert.Equal(HitFlag.Inside, flag);

			// Once the item is selected, points near its edges report those edges: 59,59 is the
			// bottom-right corner, and 8,30 lies two pixels left of the bounds yet still hits the
			// Left edge.
			annotations.List.Select(item, false);
			annotations.List.HitTest(new Point(59, 59), ref flag);
			Assert.Equal(HitFlag.Right | HitFlag.Bottom, flag);
			annotations.List.HitTest(new Point(8, 30), ref flag);
			Assert.Equal(HitFlag.Left, flag);

			// With Movable but not Editable, the selected item reports no edges any more.
			item.SetAttribute(StdAttr.Enable, 0, AnnotationFlags.Movable);
			annotations.List.HitTest(new Point(59, 59), ref flag);
			Assert.Equal(HitFlag.Inside, flag);
		}

		[Fact]
		public void LockedAnnotationIsNotDragged()
		{
			Annotations annotations;
			using (Chart chart = CreateChart(out annotations))
			{
				annotations.EnableUI = true;
				AnnotationRectangle item = Add<AnnotationRectangle>(annotations, new Rectangle(100, 100, 40, 20), Color.Red);
				// Editable without Movable is the state the Lock command sets, and it leaves the
				// bounds untouched by a drag.
				item.SetAttribute(StdAttr.Enable, 0, AnnotationFlags.Editable);
				Drag(annotations, new Point(120, 110), new Point(150, 130));
				Assert.Equal(new Rectangle(100, 100, 40, 20), item.Bounds);
			}
		}

		// ~ Grouping ---------------------------------------------------------------------------------

		[Fact]
		public void ResizingAGroupRescalesItsMembers()
		{
			AnnotationRectangle left = new AnnotationRectangle { Bounds = new Rectangle(0, 0, 20, 10) };
			AnnotationRectangle right = new AnnotationRectangle { Bounds = new Rectangle(80, 40, 20, 10) };
			AnnotationGroup group = new AnnotationGroup(new AnnotationObject[] { left, right });
			// The group's bounds are the union of its members: 0,0 to 100,50.
			Assert.Equal(new Rectangle(0, 0, 100, 50), group.Bounds);

			group.Bounds = new Rectangle(100, 100, 200, 100);
			// The group doubles in both directions and moves to 100,100, so each member is scaled
			// the same way: right goes from 80,40 to 100 + 160, 100 + 80.
			Assert.Equal(new Rectangle(100, 100, 40, 20), left.Bounds);
			Assert.Equal(new Rectangle(260, 180, 40, 20), right.Bounds);
		}

		[Fact]
		public void GroupAttributesComeFromTheFirstMemberAndGoToAll()
		{
			AnnotationRectangle first = new AnnotationRectangle { Color = Color.Red };
			AnnotationCircle second = new AnnotationCircle { Color = Color.Blue };
			AnnotationGroup group = new AnnotationGroup(new AnnotationObject[] { first, second });
			// Reading an attribute takes it from the first member, while setting it reaches every
			// member.
			Assert.Equal(Color.Red, group.Color);
			group.Color = Color.Green;
			Assert.Equal(Color.Green, second.Color);
		}

		[Fact]
		public void FlippingAGroupMirrorsItsMembersAboutItsMiddle()
		{
			AnnotationArrow arrow = new AnnotationArrow { Bounds = new Rectangle(0, 0, 20, 10) };
			AnnotationRectangle box = new AnnotationRectangle { Bounds = new Rectangle(80, 0, 20, 10) };
			AnnotationGroup group = new AnnotationGroup(new AnnotationObject[] { arrow, box });
			// Here the members are mirrored across x = 50, the middle of the group's 0..100 span:
			// 0..20 becomes 80..100 and the other way round.
			group.AlignEdge(false, -1);
			Assert.Equal(new Rectangle(80, 0, 20, 10), arrow.Bounds);
			Assert.Equal(new Rectangle(0, 0, 20, 10), box.Bounds);
			// The arrow now points the other way.
			Assert.True(arrow.Rectangle.Width < 0);
		}

		// ~ toolbar commands -----------------------------------------------------------------

		[Fact]
		public void ToolbarCommandsActOnTheSelection()
		{
			Annotations annotations;
			using (Chart chart = CreateChart(out annotations))
			{
				annotations.EnableUI = true;
				// The drawing-tool commands only choose the type to create with the next drag.
				Click(annotations, AnnCommandID.NewRectangle);
				Assert.Equal(typeof(AnnotationRectangle), annotations.List.NewObjectType);
				Click(annotations, AnnCommandID.NewCircle);
				Assert.Equal(typeof(AnnotationCircle), annotations.List.NewObjectType);

				AnnotationRectangle a = Add<AnnotationRectangle>(annotations, new Rectangle(10, 10, 20, 40), Color.Red);
				AnnotationCircle b = Add<AnnotationCircle>(annotations, new Rectangle(50, 10, 20, 20), Color.Blue);
				AnnotationList list = annotations.List;

				list.Select(a, false);
				// a starts at index 0; bringing it to front moves it to the last index.
				Click(annotations, AnnCommandID.BringToFront);
				Assert.Same(a, list[1]);
				Click(annotations, AnnCommandID.SendToBack);
				Assert.Same(a, list[0]);

				Click(annotations, AnnCommandID.RotateRight);
				// Turning 20 by 40 about its centre (20, 30) gives 40 by 20 at 0,20 with the same
				// centre; RotateLeft then undoes it.
				Assert.Equal(new Rectangle(0, 20, 40, 20), a.Bounds);
				Click(annotations, AnnCommandID.RotateLeft);
				Assert.Equal(new Rectangle(10, 10, 20, 40), a.Bounds);
				Click(annotations, AnnCommandID.FlipHorizontal);
				Assert.True(a.Rectangle.Height < 0);
				Assert.Equal(new Rectangle(10, 10, 20, 40), a.Bounds);

				Color[] palette = chart.GetPaletteColors();
				// The sub-id picks the index in the chart's palette.
				Click(annotations, AnnCommandID.FillColor, 2);
				Assert.Equal(palette[2], a.Color);
				Click(annotations, AnnCommandID.BorderColor, 3);
				Assert.Equal(palette[3], a.Border.Color);

				// The command toggles: the first click leaves only Editable and checks the
				// command, and the second restores Editable | Movable.
				Click(annotations, AnnCommandID.Lock);
				Assert.Equal(AnnotationFlags.Editable, (AnnotationFlags)a.GetAttribute(StdAttr.Enable, 0));
				Assert.True(annotations.ToolBar.Commands[(int)AnnCommandID.Lock].Checked);
				Click(annotations, AnnCommandID.Lock);
				Assert.Equal(AnnotationFlags.Editable | AnnotationFlags.Movable, (AnnotationFlags)a.GetAttribute(StdAttr.Enable, 0));

				// Passing true adds b to the selection, so Group replaces both items with one
				// group, and Ungroup puts the members back in their order with both selected.
				list.Select(b, true);
				Click(annotations, AnnCommandID.Group);
				AnnotationGroup group = Assert.IsType<AnnotationGroup>(Assert.Single(list));
				Assert.Same(group, list.Selection[0]);
				Click(annotations, AnnCommandID.Ungroup);
				Assert.Equal(new AnnotationObject[] { a, b }, list);
				Assert.Equal(2, list.Selection.Count);

				// Deleting a two-item selection raises SelectionDeleted once, not once per item.
				int deleted = 0;
				annotations.SelectionDeleted += delegate { deleted++; };
				Click(annotations, AnnCommandID.Delete);
				Assert.Empty(list);
				Assert.Equal(1, deleted);
			}
		}

		[Fact]
		public void AddedExtensionPutsItsToolbarToggleInTheChartsMenu()
		{
			Annotations annotations;
			Chart chart = CreateChart(out annotations);
			using (chart)
			{
				// The toggle goes right after the Tool Bars entry, where the chart's own table has a separator.
				SysaVo.WinForms.Command view = chart.Commands[29474];
				int toggle = view.SubCommands[view.SubCommands.IndexOf(29478) + 1];
				Assert.NotEqual(-1, toggle);
				Assert.Equal(annotations.ToolBar.Visible, chart.Commands[toggle].Checked);
			}
		}

		[Fact]
		public void AttachCommandsTieTheSelectionToTheData()
		{
			Annotations annotations;
			using (Chart chart = CreateChart(out annotations))
			{
				AnnotationRectangle item = Add<AnnotationRectangle>(annotations, new Rectangle(100, 100, 40, 20), Color.Red);
				// The chart is rendered before attaching, and the elastic attach must keep the
				// pixel bounds across the next render.
				ChartFixture.Render(chart).Dispose();
				annotations.List.Select(item, false);
				Click(annotations, AnnCommandID.AttachElastic);
				Assert.Equal(AttachMode.Elastic, item.AttachMode);
				Rectangle before = item.Bounds;
				ChartFixture.Render(chart).Dispose();
				Assert.Equal(before, item.Bounds);
				Click(annotations, AnnCommandID.Detach);
				Assert.False(item.IsAttached);
			}
		}

		[Fact]
		public void UserCommandHandlerCanTakeOverAToolbarCommand()
		{
			Annotations annotations;
			using (Chart chart = CreateChart(out annotations))
			{
				AnnotationRectangle item = Add<AnnotationRectangle>(annotations, new Rectangle(10, 10, 20, 20), Color.Red);
				annotations.List.Select(item, false);
				// Handled is set only for Delete, so the built-in delete is skipped and the item
				// stays.
				annotations.InternalCommand += (sender, e) => e.Handled = e.ID == (int)AnnCommandID.Delete;
				Click(annotations, AnnCommandID.Delete);
				Assert.Single(annotations.List);
			}
		}

		// ~ saved and loaded with the chart -------------------------------------------------

		[Fact]
		public void AnnotationsRoundTripThroughChartExport()
		{
			// The stream outlives the first chart and is loaded into a new one.
			MemoryStream stream = new MemoryStream();
			Annotations annotations;
			using (Chart chart = CreateChart(out annotations))
			{
				Add<AnnotationRectangle>(annotations, new Rectangle(10, 20, 30, 40), Color.Red);
				AnnotationText text = Add<AnnotationText>(annotations, new Rectangle(50, 50, 80, 20), Color.White);
				text.Text = "note";
				AnnotationCircle circle = new AnnotationCircle { Bounds = new Rectangle(200, 10, 20, 20), Color = Color.Blue };
				AnnotationArrow arrow = new AnnotationArrow { Bounds = new Rectangle(230, 10, 20, 20) };
				annotations.List.Add(new AnnotationGroup(new AnnotationObject[] { circle, arrow }));
				AnnotationRectangle attached = Add<AnnotationRectangle>(annotations, new Rectangle(0, 0, 10, 10), Color.Green);
				attached.Attach(2, 30);
				chart.Export(FileFormat.Binary, stream);
			}

			stream.Position = 0;
			using (Chart chart = ChartFixture.Create())
			{
				chart.Import(FileFormat.Binary, stream);
				Annotations loaded = null;
				// Import recreates the extension; the loop keeps the last Annotations it finds.
				foreach (object extension in chart.Extensions)
					loaded = extension as Annotations ?? loaded;
				AnnotationList list = loaded.List;
				Assert.Equal(4, list.Count);
				Assert.Equal(new Rectangle(10, 20, 30, 40), Assert.IsType<AnnotationRectangle>(list[0]).Bounds);
				// ToArgb is compared because a known colour such as Color.Red is not Equal to a
				// plain ARGB colour with the same value.
				Assert.Equal(Color.Red.ToArgb(), list[0].Color.ToArgb());
				Assert.Equal("note", Assert.IsType<AnnotationText>(list[1]).Text);
				AnnotationGroup group = Assert.IsType<AnnotationGroup>(list[2]);
				Assert.Equal(2, group.List.Count);
				Assert.Equal(Color.Blue.ToArgb(), Assert.IsType<AnnotationCircle>(group.List[0]).Color.ToArgb());
				Assert.IsType<AnnotationArrow>(group.List[1]);
				// The attach mode survives the round trip along with the shapes.
				Assert.Equal(AttachMode.Anchored, list[3].AttachMode);
			}
		}
	}
}
