/*
 * Holds a camera mode whose Load overwrites only the settings present as child nodes, and a spawn
 * queue that tracks a backlog beside its entry link.
 */
using System;

namespace GreenLightProject.GameGraph
{
	struct CameraMode
	{
		public float Height;
		public float FollowFactor;

		public void Load(LorvoTec.PropertyNode Parent)
		{
			LorvoTec.PropertyNode Node = Parent.FindChildByName("Height");
			if(Node != null)
				Height = Node.GetFloat();

			Node = Parent.FindChildByName("FollowFactor");
			if(Node != null)
				FollowFactor = Node.GetFloat();
		}
	}
	
	class SpawnQueue
	{
		public int Index;
		public int WaitQueue;
		public GameNodeLink EntryLink;
		public GameNode EntryNode;

		public SpawnQueue()
		{
			WaitQueue = 0;
		}

		public int WaitCount()
		{
			// Counts entries already on the entry link plus those still queued.
			return EntryLink.Population() + WaitQueue;
		}
	}
}
