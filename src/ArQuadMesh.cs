/*
 * Stretches a quad over the whole view of _mArCamera at a depth of 20. Each LateUpdate, CreateMesh
 * projects the four viewport corners into world space, brings them into the camera's local space
 * with z dropped and writes them into the mesh. SetPos then moves this object to the point 20
 * units ahead of the camera and gives it the camera's rotation. Awake must run first, since it
 * builds the mesh, UVs and triangles that the per-frame code only updates.
 */
using UnityEngine;

public class ArQuadMesh : MonoBehaviour
{
    /// <summary>
    /// 大背景カメラ
    /// </summary>
    public Camera _mArCamera = null;

    /// <summary>
    /// 自分のメッシュフィルター
    /// </summary>
    private MeshFilter _mMeshFilter = null;

    /// <summary>
    /// 生成するメッシュ
    /// </summary>
    private Mesh _mMesh = null;

    /// <summary>
    /// 頂点
    /// </summary>
    private Vector3[] _mVerts = null;

    private void Awake()
    {
        _mMeshFilter = GetComponent<MeshFilter>();
        _mMesh = new Mesh();
        // Vertex order matches the UVs and the viewport corners in CreateMesh: 0 bottom-left, 1
        // top-left, 2 top-right, 3 bottom-right. Triangles 0,1,2 and 2,3,0 cover the quad.
        _mVerts = new Vector3[] {
            Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero
        };

        Vector2[] uvs = new Vector2[]{
			new Vector2(0f,0f),
			new Vector2(0f,1f),
			new Vector2(1f,1f),
			new Vector2(1f,0f)
		};

        int[] tris = new int[] {
			0, 1, 2,
			2, 3, 0,
		};

        _mMesh.vertices = _mVerts;
        _mMesh.uv = uvs;
        _mMesh.triangles = tris;
    }

    void Start()
    {

    }

    private void LateUpdate()
    {
        CreateMesh();
        SetPos();
    }

    /// <summary>
    /// このスクリプトが死ぬ時
    /// </summary>
    public void OnDestroy()
    {
        _mMeshFilter = null;

        if (null != _mMesh)
        {
            _mMesh.Clear();
            // The mesh was made with new in Awake, so it is destroyed here along with this
            // component.
            Destroy(_mMesh);
        }
        _mMesh = null;
    }

    /// <summary>
    /// メッシュを生成
    /// </summary>
    private void CreateMesh()
    {
        //参照がなければ生成をしない
        if (null == _mArCamera)
        {
            return;
        }

        //ビューポートから二点ずつ取る
        _mVerts[0] = _mArCamera.ViewportToWorldPoint(new Vector3(0, 0, 20));
        _mVerts[1] = _mArCamera.ViewportToWorldPoint(new Vector3(0, 1, 20));
        _mVerts[2] = _mArCamera.ViewportToWorldPoint(new Vector3(1, 1, 20));
        _mVerts[3] = _mArCamera.ViewportToWorldPoint(new Vector3(1, 0, 20));

        //カメラから見たワールド座標をローカル座標に
        Vector3 pos = Vector3.zero;
        Transform camera_trans = _mArCamera.transform;

        for (int i = 0; i < 4; ++i)
        {
            pos = camera_trans.worldToLocalMatrix.MultiplyPoint(_mVerts[i]);
            // Dropping z flattens the corners into this object's local plane; the depth of 20
            // comes back from SetPos placing the object there.
            pos.z = 0;

            _mVerts[i] = pos;
        }

        //位置を適応
        _mMesh.vertices = _mVerts;
        _mMeshFilter.mesh = _mMesh;
    }

    /// <summary>
    /// 位置設定
    /// </summary>
    private void SetPos()
    {
        //参照がなければ生成をしない
        if (null == _mArCamera)
        {
            return;
        }

        //カメラから見たワールド座標をローカル座標に
        Transform camera_trans = _mArCamera.transform;
        // This is the centre of the slice at depth 20 that the corners were taken from, so the
        // flattened vertices land back on the camera's view.
        Vector3 pos = camera_trans.localToWorldMatrix.MultiplyPoint(new Vector3(0, 0, 20));

        //位置を設定
        transform.position = pos;
        transform.rotation = camera_trans.rotation;


    }
}
