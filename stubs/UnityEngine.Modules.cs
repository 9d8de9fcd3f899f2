// Stand-in for Unity's modules (UnityEngine.UI, UnityEngine.AI with NavMeshSurface,
// UnityEngine.SocialPlatforms with Social, UnityEngine.SceneManagement): called members only.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public virtual void SetAllDirty() { }
	}

	public class Image : Graphic
	{
		public float fillAmount { get; set; } = 1f;
	}

	public class Slider : MonoBehaviour
	{
		public float value { get; set; }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
		//最後に作られたメッシュ（三角形の頂点列）
		public List<UIVertex> Vertices = new List<UIVertex>();

		//一文字一枚の四角形を作り、メッシュエフェクトをかける
		public override void SetAllDirty()
		{
			// Rebuilds Vertices at once, each character a fontSize square placed fontSize apart
			// (GO! at 64 spans x 0 to 192); Unity only marks the graphic dirty and builds glyphs
			// from the font at the next canvas update.
			var vh = new VertexHelper();
			for (int i = 0; i < text.Length; i++)
			{
				float x0 = i * fontSize, x1 = x0 + fontSize;
				foreach (var (x, y) in new[] { (x0, 0f), (x0, fontSize), (x1, fontSize), (x1, fontSize), (x1, 0f), (x0, 0f) })
				{
					vh.mStream.Add(new UIVertex { position = new Vector3(x, y, 0) });
				}
			}
			foreach (var effect in gameObject.mComponents.OfType<BaseMeshEffect>().Where(e => e.enabled))
			{
				effect.ModifyMesh(vh);
			}
			Vertices = vh.mStream;
		}
	}

	public abstract class BaseMeshEffect : MonoBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class VertexHelper
	{
		internal List<UIVertex> mStream = new List<UIVertex>();
		public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(mStream); }
		public void Clear() { mStream = new List<UIVertex>(); }
		public void AddUIVertexTriangleStream(List<UIVertex> stream) { mStream.AddRange(stream); }
	}
}

namespace UnityEngine.AI
{
	public class NavMeshSurface : Behaviour
	{
		internal static bool sBuilt;
		public void BuildNavMesh() { sBuilt = true; }
	}

	//ナビメッシュ上を目的地へまっすぐ歩く
	public class NavMeshAgent : Behaviour
	{
		Vector3? mDestination;
		public float speed { get; set; } = 1f;
		/// <summary>
		/// Any enabled agent counts as on the mesh once any surface is built, wherever it stands;
		/// Unity checks the agent against the baked mesh.
		/// </summary>
		public bool isOnNavMesh { get { return enabled && NavMeshSurface.sBuilt; } }
		public bool pathPending { get { return false; } }
		public Vector3 destination { get { return mDestination ?? transform.position; } set { mDestination = value; } }
		public float remainingDistance { get { return flat(destination - transform.position).magnitude; } }

		static Vector3 flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }

		internal void Walk()
		{
			if (!isOnNavMesh || mDestination == null) { return; }
			var offset = flat(destination - transform.position);
			var step = speed * Time.deltaTime;
			transform.position += offset.magnitude <= step ? offset : offset * (step / offset.magnitude);
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IScore
	{
		int rank { get; }
		string formattedValue { get; }
	}

	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadScores(string leaderboardID, Action<IScore[]> callback);
		void ShowLeaderboardUI();
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static ISocialPlatform Active { get; set; }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void LoadScores(string leaderboardID, Action<IScore[]> callback) { Active.LoadScores(leaderboardID, callback); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		//ホストが作れるシーン
		public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		static string sPending;

		public static void LoadScene(string sceneName)
		{
			if (!Scenes.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			sPending = sceneName;
		}

		//次のフレームの最初に読み込む
		internal static void LoadPending()
		{
			if (sPending == null) { return; }
			Engine.Clear();
			Scenes[sPending]();
			Console.WriteLine("[scene] " + sPending + " loaded");
			sPending = null;
		}
	}
}
