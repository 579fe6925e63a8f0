/*
 * Builds percentage labels for points, forces monochrome colors and global opacity onto series
 * attributes, and paints data markers and axis baseline grid lines. DrawSeriesMarker resolves the
 * shape through ResolveMarkerShape and picks brushes and pens by whether the gallery type shows
 * markers. It then calls DrawMarkerShape, which paints a flat bar, or an optional legend line plus
 * a DrawMarker call that holds the geometry for each shape. PaintAxisGridLines calls DrawGridLine
 * for the Y axis and, when X data is used, for the X axis.
 */
using System;
using System.Drawing;
using System.Text;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
	internal sealed partial class SeriesPainter : PaintMarkBase
	{
		/// <summary>
		/// A custom point-label format short-circuits everything and returns the expanded macro
		/// text. Otherwise the label is built in the StringBuilder held by info. Example: label
		/// "Q1", num 0.257 and format "0.0" give "Q1: 25.7%", with the decimal separator taken from
		/// the ambient culture.
		/// </summary>
		public override string GetPercentageLabel(AttributesBase at,PercLabelInfo info,double num,int p)
		{
			StringBuilder sb;

			if(at.pointLabels.format!=null)
				return chartModel.ExpandTooltip(at.pointLabels.format,HitType.Point,at.seriesIndex,at.pointIndex,ExpandMacroStyles.None);

			sb=info.m_sb;
			// The builder is shared through info, so it must be cleared before each label.
			sb.Length=0;
			if(p>=0 && !m_scaleInfo.LegendBoxVisible)
			{
				if(info.m_nLabelCount!=0)
					sb.Append(info.m_pLabel[p]);
				else if(m_scaleInfo.m_data.X.HasData && m_scaleInfo.m_data.X.Shared)
					sb.Append(at.axisX.GetEffectiveFormat().FormatNumber(m_scaleInfo.m_data.X[p]));
			}

			if(at.pointLabels.visible)
			{
				if(sb.Length!=0)
					sb.Append(": ");
				// num arrives as a fraction, so 0.5 becomes 50 before formatting.
				num*=100;
				sb.Append(num.ToString(info.m_sFormat,((IStringAmbient)m_lo).Culture));
				sb.Append("%");
			}

			return sb.ToString();
		}

		public override void SelectSeriesPointUIObject(int a,int i)
		{
		}

		/// <summary>
		/// Nothing changes unless the attribute or the whole chart is monochrome; the attribute's
		/// fill mode is then also set so later checks see it.
		/// </summary>
		public void ApplyMonochromeStyle(AttributesBase att)
		{
			if(att.fillMode!=FillMode.Monochrome && !IsStyle(ChartStyles.Monochrome))
				return;
			att.alternateColor=Color.White;
			att.color=Color.Black;
			att.pointLabels.textColor=Color.Black;
			att.fillMode=FillMode.Monochrome;
			att.border.color=Color.Black;
			att.line.color=Color.Black;
		}

		/// <summary>
		/// Only fully opaque colors take the global opacity, so a color that already has its own
		/// alpha keeps it. Example: opaque red with Opacity 128 becomes red at alpha 128.
		/// </summary>
		Color ApplyOpacity(Color color)
		{
			if(color.A==255 && chartModel.AllSeries.Opacity!=255)
				color=Color.FromArgb(chartModel.AllSeries.Opacity,color);
			return color;
		}
		
		/// <summary>
		/// The marker box has side w=2*(size+1) and is centered on (x,y). Example: size 3 gives
		/// w=8, x1=x-4 and x2=x+4. A selected marker is always filled black.
		/// </summary>
		public static void DrawMarker(IGraphicsEx gx,int x,int y,int size,MarkerShape markerShape,Brush fore,Pen pen,Pen penNoSel,bool drawSel,Font font,Image img,Color bc)
		{
			int w=2*(size+1);
			Brush back;
			if(drawSel)
				back=Brushes.Black; // selected marker!
			else
				back=fore;

			int x1=x-size-1;
			int y1=y-size-1;
			int x2=x1+w;
			int y2=y1+w;

			switch(markerShape)
			{
			case MarkerShape.None:
			{
				break;
			}
			case MarkerShape.Rect:
			{
				// When pen differs from penNoSel, no outline is passed here. The edges are drawn
				// separately instead: penNoSel on the top and left edges, inset by one pixel, and
				// pen on the bottom and right, which gives a bevel.
				gx.PaintRectangle(back,pen==penNoSel?pen:null,x1,y1,w,w);
				if(pen!=penNoSel)
				{
					gx.DrawLine(penNoSel,x1+1,y1+1,x1+1,y2);
					gx.DrawLine(penNoSel,x1+1,y1+1,x2,y1+1);
					gx.DrawLine(pen,x1,y2,x2,y2);
					gx.DrawLine(pen,x2,y1,x2,y2);
				}
			}
				break;
			case MarkerShape.Circle:
			{
				gx.PaintEllipse(back,pen,x1,y1,w,w);
			}
				break;
			case MarkerShape.Triangle:
			{
				// Polygon shapes use a half-size two pixels larger than the box shapes.
				size+=2;

				Point[] pointsTr=new Point[3];
				pointsTr[0]=new Point(x,y-size);
				pointsTr[1]=new Point(x-size,y+size);
				pointsTr[2]=new Point(x+size,y+size);
				gx.PaintPolygon(back,pen,pointsTr);
				if(pen!=penNoSel)
					gx.DrawLine(penNoSel,pointsTr[0].X,pointsTr[0].Y,pointsTr[1].X,pointsTr[1].Y);
			}
				break;
			case MarkerShape.InvertedTriangle:
			{
				size+=2;

				Point[] points=new Point[3];
				points[0]=new Point(x,y+size);
				points[1]=new Point(x1,y1);
				points[2]=new Point(x+size,y1);
				gx.PaintPolygon(back,pen,points);
				if(pen!=penNoSel)
					gx.DrawLine(penNoSel,x1+1,y1+1,points[2].X-1,y1+1);
			}
				break;
			case MarkerShape.Diamond:
			{
				size+=2;
				Point[] pointsDm=new Point[4];
				pointsDm[0].X=x;
				pointsDm[0].Y=y-size;
				pointsDm[1].X=x+size;
				pointsDm[1].Y=y;
				pointsDm[2].X=x;
				pointsDm[2].Y=y+size;
				pointsDm[3].X=x-size;
				pointsDm[3].Y=y;

				gx.PaintPolygon(back,pen,pointsDm);
				if(pen!=penNoSel)
					gx.DrawLine(penNoSel,pointsDm[0].X,pointsDm[0].Y+1,pointsDm[3].X+1,pointsDm[3].Y);
			}
				break;
			case MarkerShape.Cross:
			{
				// Smoothing is switched off while the 12-point plus outline with arms 2 pixels
				// thick is painted, then restored.
				SmoothFlags smooth=gx.Smooth;
				gx.Smooth=0;

				size+=2;
				Point[] pts=new Point[12];
				pts[ 0]=new Point(x-1     ,y-size-0);
				pts[ 1]=new Point(x+1     ,y-size-0);
				pts[ 2]=new Point(x+1     ,y    -1);
				pts[ 3]=new Point(x+size-0,y    -1);
				pts[ 4]=new Point(x+size-0,y     +1);
				pts[ 5]=new Point(x+1     ,y     +1);
				pts[ 6]=new Point(x+1     ,y+size-0);
				pts[ 7]=new Point(x-1     ,y+size-0);
				pts[ 8]=new Point(x-1     ,y     +1);
				pts[ 9]=new Point(x-size-0,y     +1);
				pts[10]=new Point(x-size-0,y    -1);
				pts[11]=new Point(x-1     ,y    -1);

				gx.PaintPolygon(back,pen,pts);
				gx.Smooth=smooth;
			}
				break;
			case MarkerShape.X:
			{
				// Each diagonal is three one-pixel strokes, the middle one in the fill brush's
				// color, and short caps close the corners. pen2 is owned here and disposed.
				Pen pen2=new Pen(back);

				gx.DrawLine( pen, x1-1, y1  , x2-1, y2  );
				gx.DrawLine(pen2, x1  , y1  , x2  , y2  );
				gx.DrawLine( pen, x1+1, y1  , x2+1, y2  );
				gx.DrawLine( pen, x2-1, y1  , x1-1, y2  );
				gx.DrawLine(pen2, x2  , y1  , x1  , y2  );
				gx.DrawLine( pen, x2+1, y1  , x1+1, y2  );
				gx.DrawLine( pen, x1-1, y1  , x1+1, y1  );
				gx.DrawLine( pen, x1-1, y2  , x1+1, y2  );
				gx.DrawLine( pen, x2-1, y1  , x2+1, y1  );
				gx.DrawLine( pen, x2-1, y2  , x2+1, y2  );

				pen2.Dispose();
			}
				break;
			case MarkerShape.VerticalLine:
			{
				gx.PaintRectangle(back,pen,x-1,y1-1,2,w+2);
			}
				break;
			case MarkerShape.HorizontalLine:
			{
				gx.PaintRectangle(back,pen,x1-1,y-1,w+2,2);
			}
				break;
			case MarkerShape.Marble:
			{
				Engine3D.PaintSphere(gx,x1,y1,w,w,back,pen,true,bc);
			}
				break;
			case MarkerShape.Many:
			{
				// Three smaller markers are overlaid with offsets: gray square, gray circle, then
				// the series-colored triangle.
				DrawMarker(gx,x-1,y-1,size-1,MarkerShape.Rect   ,Brushes.Gray,Pens.Black,penNoSel,drawSel,font,img,bc);
				DrawMarker(gx,x+1,y+1,size-1,MarkerShape.Circle ,Brushes.Gray,Pens.Black,penNoSel,drawSel,font,img,bc);
				DrawMarker(gx,x  ,y+2,size-1,MarkerShape.Triangle,fore       ,pen      ,penNoSel,drawSel,font,img,bc);
			}
				break;
			default:
			{
				// Unknown non-negative shapes draw nothing. A negative shape is drawn as the
				// character whose code is its absolute value, centered in the pen color.
				if(markerShape>=0)
					break;

				string buff=new String((char)System.Math.Abs((int)markerShape),1);
				StringFormat sf=new StringFormat();
				sf.Alignment=StringAlignment.Center;
				sf.LineAlignment=StringAlignment.Center;

				Brush brush=new SolidBrush(pen.Color);
				try {
					gx.DrawString(buff,font,brush,x,y,sf);
				}
				finally {
					if(brush!=null)
						brush.Dispose();
				}

				sf.Dispose();
			}
				break;
			case MarkerShape.Picture:
			{
				// Without an image a picture marker falls back to a square. The image fills a
				// square of side 2*size+1.
				if(img==null)
					goto case MarkerShape.Rect;
				Rectangle rt=new Rectangle(x-size,y-size,size*2+1,size*2+1);
				gx.DrawImage(img,rt);
			}
				break;
			}
		}

		/// <summary>
		/// Many is replaced by a per-series shape cycling through values 1 to 11. Example: series
		/// 12 gives 1+12%11=2. Marble is kept only when fillMode is 0, otherwise it becomes a
		/// circle.
		/// </summary>
		public static MarkerShape ResolveMarkerShape(int seriesIndex,MarkerShape ms,FillMode fillMode)
		{
			if(ms==MarkerShape.Many)
				ms=(MarkerShape)(1+seriesIndex%11);

			if(ms==MarkerShape.Marble && fillMode!=0)
				ms=MarkerShape.Circle;
			return ms;
		}

		public void DrawSeriesMarker(int x,int y,int width,bool nosel,AttributesBase at)
		{
			MarkerShape ms=ResolveMarkerShape(at.seriesIndex,at.markerShape,at.fillMode);
			// Marker brushes and pens are used only when the gallery type has markers and 3D is
			// off; a raised border effect then uses a white back pen. nosel adds the border pen as
			// a legend line.
			bool marker=(at.typeProp&GalleryProp.Marker)!=0 && !at.IsFlag(AttributesFlags.Show3D);
			DrawMarkerShape(m_gx,ms,x,y,(int)at.markerSize,width,nosel?GetBorderPen(at):null,marker?GetMarkerBrush(at):GetFillBrush(at),marker?GetMarkerPen(at):GetBorderPen(at),marker?at.borderEffect==BorderEffect.Raised?Pens.White:GetMarkerPen(at):GetBorderPen(at),at.markerFont,marker && IsStyle(ChartStyles.Monochrome),at.image,at.color);
		}

		public static void DrawMarkerShape(IGraphicsEx gx,MarkerShape ms,int x,int y,int markerSize,int width,Pen penSm,Brush backInter,Pen penDataFront,Pen penDataBack,Font font,bool monochrome,Image img,Color color)
		{
			// A non-zero width paints a filled bar 2*markerSize wide and width tall, centered on
			// y, and no marker is drawn.
			if(width!=0)
			{
				gx.PaintRectangle(backInter,(Pen)null,x-markerSize,y-width/2,markerSize*2,width);
				return;
			}

			if(ms!=MarkerShape.Picture && penSm!=null && ms>=0)
			{
				// Example: markerSize 4 becomes 2, and the line runs from x-11 to x+11.
				markerSize=2*markerSize/3;

				gx.DrawLine(penSm,x-markerSize*5-1,y,x+markerSize*5+1,y);
			}

			if(ms!=0)
				DrawMarker(gx,x,y,markerSize,ms,backInter,penDataFront,penDataBack,monochrome,font,img,color);
		}

		void PaintAxisGridLines(bool all,bool front)
		{
			// A baseline is drawn when all is set, or when the axis GridFront flag differs from
			// front, and only for axes using a zero break.
			bool gridFrontY=(m_attributesGlobal.axisY.Style&AxisStyles.GridFront)!=0;
			if((all || gridFrontY!=front) && m_attributesGlobal.axisY.UsesZeroBreak(m_scaleInfo))
				DrawGridLine(front,m_attributesGlobal.axisY.Baseline,m_attributesGlobal.axisY,m_scaleInfo.m_horizontalChart,m_attributesGlobal.axisX.Line,true,HighlightState.Always);

			// The X axis baseline is drawn only when X data is in use.
			if(!m_scaleInfo.m_useXData)
				return;

			bool gridFrontX=(m_attributesGlobal.axisX.Style&AxisStyles.GridFront)!=0;
			if((all || gridFrontX!=front) && m_attributesGlobal.axisX.UsesZeroBreak(m_scaleInfo))
				DrawGridLine(front,m_attributesGlobal.axisX.Baseline,m_attributesGlobal.axisX,!m_scaleInfo.m_horizontalChart,m_attributesGlobal.axisY.Line,true,HighlightState.Always);
		}

		/// <summary>
		/// Returns the pixel position of num, or -1 when it falls outside the plot area, where
		/// nothing is drawn. Vertical lines are checked against the left and right bounds, others
		/// against top and bottom. With repaint false only the position is computed. The pen is
		/// created and disposed on each call.
		/// </summary>
		public int DrawGridLine(bool front,double num,Axis at,bool vertical,Line line,bool repaint,HighlightState hls)
		{
			Pen pen=CreatePenWithDimming(line,hls);
			int y=at.ValueToPixel2(m_scaleInfo,num);
			if(vertical)
			{
				if(y>=m_scaleInfo.m_plotAreaBounds.Left && y<=m_scaleInfo.m_plotAreaBounds.Right) // ...if in the active zone
				{
					if(repaint)
						DrawWidthGridLines(pen,y,front);
				}
				else
					y=-1;
			}
			else
			{
				if(y>=m_scaleInfo.m_plotAreaBounds.Top && y<=m_scaleInfo.m_plotAreaBounds.Bottom) // ...if in the active zone
				{
					if(repaint)
						DrawDepthGridLines(pen,y,front);
				}
				else
					y=-1;
			}
			pen.Dispose();

			return y;
		}
	}
}
