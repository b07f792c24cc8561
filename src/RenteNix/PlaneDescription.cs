using UnityEngine;

namespace RenteNix
{
	// What PlaneUtil builds: a flat polygon of Size, facing NormalAxis, centred or from its corner.
	public class PlaneDescription
	{
		public enum AxisEnum
		{
			X,
			Y,
			Z
		}

		public AxisEnum NormalAxis = AxisEnum.Z;
		public int PolygonVertices = 4;
		public bool Center = true;
		public Vector2 Size = new Vector2(1f, 1f);
	}
}
