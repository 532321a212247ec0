/*
 * Hands out sequential node ids "n0", "n1" and so on; Clear restarts numbering at "n0".
 */
namespace LORNEREX.Runtime.BehaviourEditor
{
	public sealed class NodeIdProvider : INodeIdProvider
	{
		public const int EntryId = -1;

		private int _lastId;

		public string GetId()=> $"n{_lastId++}";

		public void Clear() => _lastId = 0;
	}
}
