using UnityEngine;

namespace PRIRORA.UI
{
	//	Class which defines a 2D quad which is bound to a transform
	//	But it extends beyond this by providing view logic to the transform
	//	It can handle sccreen space hits
	public class UIElement
	{
		protected Transform m_transform;
		/// <summary>
		/// Holds half extents in world units, already scaled, so Width and Height double it and
		/// Left, Right, Top and Bottom add it to Center.
		/// </summary>
		protected Vector2 m_colliderSize = Vector2.zero;
		protected Vector2 m_colliderCenter = Vector2.zero;
		protected Vector2 m_oldSize = Vector2.zero;
		protected Vector2 m_oldCenter = Vector2.zero;

		//		Params
		// (1) 	trans				-	normal UI is supported which means the GameObject needs to be part of the UI layer
		//		boxcol				-	Optional. If not present then Sprite is measured. If present then collider size is used
		public UIElement (Transform trans, BoxCollider2D boxCol = null)
		{
			_Initialize(trans, boxCol);
		}

		//		Methods

		//		Convenience
		public virtual bool IsHit(Vector2 worldPos)
		{
			return _IsHit(worldPos);
		}

		//		Update the element
		public virtual void Update(float dt)
		{

		}

		//		Properties
		public float Height
		{
			get
			{
				return m_colliderSize.y * 2.0f;
			}
		}
		public float Top
		{
			get
			{
				return Center.y + m_colliderSize.y;
			}
		}
		public float Bottom
		{
			get
			{
				return Center.y - m_colliderSize.y;
			}
		}
		public float Width
		{
			get
			{
				return m_colliderSize.x * 2.0f;
			}
		}
		public float Left
		{
			get
			{
				return Center.x - m_colliderSize.x;
			}
		}
		public float Right
		{
			get
			{
				return Center.x + m_colliderSize.x;
			}
		}
		public Vector2 Center
		{
			get
			{
				if(m_transform == null)
					return Vector2.zero;

				// The collider offset is added in world units and is not rotated with the
				// transform.
				return m_transform.position + (Vector3)m_colliderCenter;
			}
		}
		public bool IsGameObjectActiveInHeirarchy
		{
			get
			{
				if(m_transform != null)
				{
					return m_transform.gameObject.activeInHierarchy;
				}
				return false;
			}
		}
		public Transform transform
		{
			get
			{
				return m_transform;
			}
		}

		//		Update the collider
		public void UpdateCollider(Vector2 newCenter, Vector2 newSize)
		{
			if(m_transform == null)
				return;
			
			float sx = m_transform.lossyScale.x;
			float sy = m_transform.lossyScale.y;
			
			m_colliderCenter = new Vector2(newCenter.x * sx, newCenter.y * sy);
			// Size is halved and scaled to world units. For example, size (4, 2) at lossy scale
			// (0.5, 1) gives half extents (1, 1), so Width is 2.
			m_colliderSize = new Vector2(newSize.x * 0.5f * sx, newSize.y * 0.5f * sy);
		}
		//		Update the collider
		public void UpdateCollider()
		{
			if(m_transform == null)
				return;
			
			float sx = m_transform.lossyScale.x;
			float sy = m_transform.lossyScale.y;
			
			m_colliderCenter = new Vector2(m_oldCenter.x * sx, m_oldCenter.y * sy);
			// Reapplies the stored local collider values against the current lossyScale. Without a
			// BoxCollider2D, m_oldSize stays zero, so this shrinks the element to nothing.
			m_colliderSize = new Vector2(m_oldSize.x * 0.5f * sx, m_oldSize.y * 0.5f * sy);
		}

		//		Initialize Methods
		private void _Initialize(Transform trans, BoxCollider2D boxCol)
		{
			if(trans == null)
			{
				Debug.LogError("argument is null");
			}
			
			m_transform = trans;
			
			if(trans.gameObject.layer != LayerMask.NameToLayer("UI"))
			{
			}
			
			_InitializeColliderRegion(boxCol);
		}

		//		Collider init
		private void _InitializeColliderRegion(BoxCollider2D boxCol)
		{
			if(boxCol == null)
			{
				boxCol = m_transform.gameObject.GetComponent<BoxCollider2D>();
			}
			
			//		Get Scale
			float sx = Mathf.Abs(m_transform.lossyScale.x);
			float sy = Mathf.Abs(m_transform.lossyScale.y);
			
			//		It happens that some sprites have collider, without proper PNG or vectofgraphics inside
			//		therefore they have zeroed scale, which corrupts the collider check
			//		need to give it some kind of scale if they have none attached, so the touch can still work
			if(sx == 0 && sy == 0)
			{
				// This applies only when both axes are zero. A single zero axis is kept and gives
				// zero extent on that axis.
				sx = 1;
				sy = 1;
			}
			
			//		First check for Sprite COllider, which is manually provided
			if(boxCol != null)
			{
				m_oldCenter = boxCol.center;
				m_oldSize = boxCol.size;
				
				m_colliderCenter = new Vector2(boxCol.center.x * sx, boxCol.center.y * sy);
				m_colliderSize = new Vector2(boxCol.size.x * 0.5f * sx, boxCol.size.y * 0.5f * sy);
			}
			else
			{
				//		Need a sprite renderer for height, width values
				SpriteRenderer sr = m_transform.gameObject.GetComponent<SpriteRenderer>();
				//		Continue at a step 2 only if we have a sprite renderer
				if(sr != null)
				{
					m_colliderCenter = Vector2.zero;
					// Renderer bounds are already in world space, so no scale is applied here.
					m_colliderSize = new Vector2(sr.bounds.size.x * 0.5f, sr.bounds.size.y * 0.5f);
				}
				//		Step 3 => Invalid UI element
				else
				{
					Debug.LogError("UIElements must have a BoxCollider2D component or a SpriteRenderer");
					// With no transform, Center is zero and UpdateCollider does nothing, so the
					// element can no longer be hit.
					m_transform = null;
				}
			}
		}

		//		Logic methods

		//		Is the world position hitting the element
		private bool _IsHit(Vector2 worldPos)
		{
			// The comparisons are strict, so a point exactly on an edge misses and a zero-size
			// element never hits.
			if(worldPos.y > Bottom &&
			   worldPos.y < Top &&
			   worldPos.x > Left &&
			   worldPos.x < Right)
			{
				return true;
			}
			return false;
		}
	};
}
