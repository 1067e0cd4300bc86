/*
 * Static facade that forwards seed and random-value requests to whatever IRandomManager was passed
 * to Init, with RandomManagerUnity as a backend wrapping UnityEngine.Random. Init must run first,
 * because each static method calls through the stored field and would throw NullReferenceException
 * while it is null.
 */
using UnityEngine;
using System;

namespace RentaBex.Common.Plugin.Manager.Random
{
 	public class RandomManager
	{
		public static IRandomManager InternalRandomManager;
		
		public RandomManager()
		{
			
		}
		
		public static void Init(IRandomManager internalRandomManager)
        {
			InternalRandomManager = internalRandomManager;
        }
		
		public static int GetSeed()
		{
			return InternalRandomManager.GetSeed();
		}
		
		public static void SetSeed( int seed )
		{
			InternalRandomManager.SetSeed( seed );
		}
		
		public static float GetValue()
		{
			return InternalRandomManager.GetValue();
		}
		
		public static int GetValue(int min, int max)
		{
			return InternalRandomManager.GetValue( min, max );
		}
	}
	
	public class RandomManagerUnity : IRandomManager
	{
		public RandomManagerUnity()
		{
			
		}
		
		#region IRandomManager implementation
		public int GetSeed ()
		{
			return UnityEngine.Random.seed;        
		}

		public void SetSeed (int seed)
		{
			UnityEngine.Random.seed = seed;
		}

		public float GetValue ()
		{
			return UnityEngine.Random.value;
		}
		
		/// <summary>
		/// Unity's integer Range excludes max, so GetValue(0, 3) returns 0, 1 or 2.
		/// </summary>
		public int GetValue (int min, int max)
		{
			return UnityEngine.Random.Range(min, max);
		}
		#endregion
	}
}
