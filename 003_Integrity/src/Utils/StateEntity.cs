/*
 * Integer state holders used by the work and state-controller code. StateEntity carries a state
 * number, and StateEntityBinding pairs a state number with the delegate to call for it.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Integrity.Utils
{    
	public class StateEntityBinding
	{
		public int State;
		public StateChange Delegate;
		public StateEntityBinding(int s, StateChange d)
		{
			State = s;
			Delegate = d;
		}
	}

	public class StateEntity
	{
		public int State { get; set; }
		public void SetStateBinary(string s)
		{
			// Parses a base-2 string, so "101" sets State to 5.
			State = Convert.ToInt32(s, 2);
		}
        public StateEntity()
        {
            State = 0;
        }
        public override int GetHashCode()
        {
            return State;
        }

        /// <summary>
        /// Equality and the hash code both depend only on State, so two entities in the same state
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this.State == ((StateEntity)obj).State;
        }
        public static StateEntity NullState = new StateEntity();
	}
}
