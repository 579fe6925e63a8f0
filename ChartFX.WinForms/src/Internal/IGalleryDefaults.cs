/*
 * Default gallery attribute values, looked up by AttributeCode, plus an enumerator over the keys.
 */
using System.Collections;

namespace ChartFX.WinForms.Internal 
{
	using Keys = System.Windows.Forms.Keys;

			
	public interface IGalleryDefaults {
		object GetAttribute(AttributeCode attr);
		IEnumerator GetAttributeKeys();
	}
}
