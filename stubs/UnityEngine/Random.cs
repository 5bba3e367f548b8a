// Stand-in for UnityEngine.Random (Unity is not on this machine): one seeded generator for the whole game.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_random = new System.Random();


		// in [0, 1]
		public static float value { get { return (float)(s_random.Next(0, 16777217) / 16777216.0); } }

		// _min inclusive, _max inclusive
		public static float Range(float _min, float _max) { return _min + (_max - _min) * value; }
		// _min inclusive, _max exclusive (returns _min when _max <= _min)
		public static int Range(int _min, int _max) { return _max > _min ? s_random.Next(_min, _max) : _min; }
	}
}
