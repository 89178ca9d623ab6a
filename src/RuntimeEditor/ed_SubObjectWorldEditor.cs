/*
 * Sub-object editor that lets each object add its own veto on selection. After the base checks
 * pass, an ed_SubObjectDummy on the hit object can block click or drag selection through its
 * canSelect and canDragSelect flags. Objects without one pass as the base decides.
 */
using UnityEngine;

namespace RuntimeEditor
{
	public class ed_SubObjectWorldEditor : ed_SubObjectEditor
	{
		public GameObject polygonPointDummy, polygonAddPointDummy;

		protected override bool CanSelectGameObject(GameObject go)
		{
			bool pass = base.CanSelectGameObject(go);

			if(pass)
			{
				ed_SubObjectDummy dum = go.GetComponent<ed_SubObjectDummy>();

				if(dum != null) pass &= dum.canSelect;
			}

			return pass;
		}

		protected override bool CanDragSelectGameObject(GameObject go)
		{
			bool pass = base.CanDragSelectGameObject(go);

			if(pass)
			{
				ed_SubObjectDummy dum = go.GetComponent<ed_SubObjectDummy>();

				if(dum != null) pass &= dum.canDragSelect;
			}

			return pass;
		}
	}
}
