/*
 * Draws a flat quad on this object's mesh from an ordering object toward a target object or point,
 * and can show a marker object over the target. SetOrderGameObject sets the start point, shows or
 * hides the line and resets the target. SetTargetGameObject does nothing until an order object
 * exists, so the two must be called in that order. Every frame Update re-reads the order object's
 * position, clears the mesh and rebuilds the quad from startPos_ to endPos_ with the current
 * weight_.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class CharacterOrderLine : MonoBehaviour {
	public bool alwaysUp_ = false;
	public float weight_ = 20;  // 太さ
	public float height_ = 2;	// 高さ
	public float time_ = 2;		// この時間で表示
	public float minDistance_ = 0.1f; // この距離以内は表示させない
	public float timeTransitionSpeed_ = 1f;
	public float desiredTime_ = 2;		// この時間で表示（変化途中の意！）
	public Color startColor_ = Color.white;
	public Color endColor_ = new Color(1, 1, 1, 0);
	public Vector3 startPos_ = new Vector3(-100, 2, -100);
	public Vector3 endPos_ = new Vector3(300, 2, 300);
	public GameObject targetPoint_;

	private Mesh mesh_;
	private Vector3[] vertices_;
	private Color[] colors_;
	private Vector2[] uv_;
	private MeshRenderer meshRenderer_;
	private Material material_;
	private MeshRenderer targetPointMeshRender_;
	private GameObject orderGameObject_;
	private GameObject targetGameObject_;

	void Awake() {
		MeshFilter meshFilter = (MeshFilter)this.GetComponent(typeof(MeshFilter));
		// Reading MeshFilter.mesh gives this object its own mesh instance, which UpdateTrail
		// rewrites every frame.
		mesh_ = meshFilter.mesh;

		meshRenderer_ = (MeshRenderer)this.GetComponent(typeof(MeshRenderer));
		// material is this renderer's own instance, so SetColor tints only this line; the renderer
		// stays hidden until an order object is set.
		material_ = meshRenderer_.material;
		meshRenderer_.enabled = false;

		// targetPoint_ is optional here, but SetTargetGameObject and SetTargetPosition use
		// targetPointMeshRender_ directly and so need it assigned.
		if(targetPoint_) {
			targetPointMeshRender_ = (MeshRenderer)targetPoint_.GetComponent(typeof(MeshRenderer));
			targetPointMeshRender_.enabled = false;
		}
	}

	public void SetEnable(bool enable) {
		meshRenderer_.enabled = enable;
	}

	// 命令者の設定
	public void SetOrderGameObject(GameObject orderGameObject) {
		orderGameObject_ = orderGameObject;
		if(orderGameObject_ != null) {
			startPos_ = orderGameObject_.transform.position;
			// Start and end begin at the same spot at height 4; Update later moves the start down
			// to height 1.
			startPos_.y = 4;
			endPos_ = startPos_;
		}

		// This has to come after orderGameObject_ is assigned. SetTargetGameObject returns early
		// while it is null, so for a null order object the target fields are cleared here instead.
		SetTargetGameObject(null);
		if(orderGameObject_ == null) {
			targetGameObject_ = null;
			if(targetPointMeshRender_ != null) {
				targetPointMeshRender_.enabled = false;
			}
		}

		ClearTrail();
		SetEnable(orderGameObject_ != null);
	}

	// 命令対象のゲームオブジェクト設定
	public void SetTargetGameObject(GameObject targetGameObject) {
		// Targets are ignored until an order object exists, which is why SetOrderGameObject must
		// be called first.
		if(orderGameObject_ == null) {
			return;
		}

		targetGameObject_ = targetGameObject;
		targetPointMeshRender_.enabled = (targetGameObject_ != null);
		if(targetGameObject != null) {
			endPos_ = targetGameObject_.transform.position;
			// The line ends at height 1 at the target, while the marker is lifted to height 5
			// above it.
			endPos_.y = 1;

			Vector3 point = endPos_;
			point.y = 5;
			targetPoint_.transform.position =  point;
		}
	}

	// 命令対象の位置を指定
	public void SetTargetPosition(Vector3 targetPos) {
		targetGameObject_  = null;
		targetPointMeshRender_.enabled = false;

		
		endPos_ = targetPos;
		endPos_.y = 4;
	}

	// 色設定
	public void SetColor (Color color) {
		material_.SetColor("_TintColor", color);
	}

	// 太さ
	public void SetWidth(float width) {
		weight_ = width;
	}

	// 更新
	public void UpdateTrail (float currentTime, float deltaTime) {
		Vector3 upDir = new Vector3(0, 1, 0);

		// While the end sits straight above the start, as right after SetOrderGameObject before
		// the order object moves, lineDir points straight up and the cross product is zero, so all
		// vertices collapse onto the line and nothing visible is drawn.
		Vector3 lineDir = (endPos_ - startPos_).normalized;
		Vector3 verticalDir = Vector3.Cross(upDir, lineDir).normalized; // 縦方向

		mesh_.Clear();

		vertices_ = new Vector3[4];
		colors_ = new Color[4];
		uv_ = new Vector2[4];

		// 頂点
		vertices_[0] = startPos_ + verticalDir * weight_;
		// Offsets of plus and minus weight_ along the sideways axis make the quad 2 * weight_
		// wide, e.g. 40 units for the default 20.
		vertices_[1] = startPos_ - verticalDir * weight_;
		vertices_[2] = endPos_ + verticalDir * weight_;
		vertices_[3] = endPos_ - verticalDir * weight_;

		// UV
		uv_[0] = new Vector2(0,0);
		uv_[1] = new Vector2(0,1);
		uv_[2] = new Vector2(1,0);
		uv_[3] = new Vector2(1,1);

		// カラー
		colors_[0] = Color.white;
		colors_[1] = Color.white;
		colors_[2] = Color.white;
		colors_[3] = Color.white;
		
		// 頂点インデックス
		int[] indices = new int[6];
		// indices.Length / 6 is 1, so this runs once and emits triangles (0,1,2) and (2,1,3), the
		// two halves of the quad.
		for(var i =0 ;i<indices.Length/6;i++)
		{
			indices[i*6] = i*2;
			indices[i*6+1] = i*2+1;
			indices[i*6+2] = i*2+2;
			
			indices[i*6+3] = i*2+2;
			indices[i*6+4] = i*2+1;
			indices[i*6+5] = i*2+3;
		}

		// Vertices are assigned before triangles because Unity checks triangle indices against the
		// current vertex count.
		mesh_.vertices = vertices_;
		mesh_.colors = colors_;
		mesh_.uv = uv_;
		mesh_.triangles = indices;
	}

	// クリアー
	public void ClearTrail() {
		desiredTime_ = 0;
		time_ = 0;

		// mesh_ is null before Awake and after OnDestroy, and SetOrderGameObject can call this at
		// any time.
		if(mesh_ != null) {
			mesh_.Clear();
		}
	}

	// Update is called once per frame
	void Update () {
		if(orderGameObject_ != null) {
			startPos_ = orderGameObject_.transform.position;
			startPos_.y = 1;
		}

		// The quad is rebuilt from scratch every frame from the current start and end points.
		ClearTrail();
		UpdateTrail(0,0);
	}

	void OnDestroy() {
		targetPoint_ = null;
		mesh_ = null;
		vertices_ = null;
		colors_ = null;
		uv_ = null;
		meshRenderer_ = null;
		material_ = null;
		targetPointMeshRender_ = null;
		orderGameObject_ = null;
		targetGameObject_ = null;
	}
}
