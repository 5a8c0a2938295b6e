#region File Description
//-----------------------------------------------------------------------------
// MapCell.cs
//
// The Integrity Engine
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using System;
using System.Collections.Generic;
using Integrity.Component;
#endregion

namespace Integrity.GameMap
{
    ///<summary>
    ///Class passed around to the MapComponents
    ///to Register, Unregister and provide info on cells
    ///</summary>
    public class MapCell
    {
        #region Vars
        ///<summary> Minimum valid X index</summary>
	    static public int MIN_X = 0;
	    ///<summary> Maximum valid X index</summary>
        static public int MAX_X = 4095;
	    ///<summary> Minimum valid Y index</summary>
        static public int MIN_Y = 0;
	    ///<summary> Maximum valid Y index</summary>
        static public int MAX_Y = 255;
	    ///<summary> Minimum valid Z index</summary>
        static public int MIN_Z = 0;
	    ///<summary> Maximum valid Z index</summary>
        static public int MAX_Z = 4095;

        ///<summary>
        ///Static function for Testing valid cell indexes.
        ///</summary>
        ///<param name="x">A <see cref="System.Int32"/></param>
        ///<param name="y">A <see cref="System.Int32"/></param>
        ///<param name="z">A <see cref="System.Int32"/></param>
        ///<returns>A <see cref="System.Boolean"/></returns>
        public static bool IsValidCellIndex(int x, int y, int z)
        { // We need to test for bad nums to avoid read access violation
            // Each axis is checked against its inclusive bounds, so both MIN and MAX are legal
            // indexes. These bounds match the bit fields of the packed hash code: 12 bits for X, 8
            // for Y and 12 for Z.
            if( x > MAX_X || x < MIN_X 
                || y > MAX_Y || y < MIN_Y
                || z < MIN_Z || z > MAX_Z)      
                    return false; 
            
            return true;
        }
        /// <summary>
        /// Starts at 1 for an empty cell, so every component registered here adds its description
        /// weight on top of that base.
        /// </summary>
        private int weight;
        /// <summary>
        /// Packed cell index: X in bits 20 and up, Y in bits 12..19, Z in bits 0..11. It also
        /// serves as the equality key, so two cells with the same index compare equal.
        /// </summary>
        private int hashCode;
        private List<MapComponent> registeredComponents;
        #endregion

        #region Get/Set
        ///<summary> Weight of a cell, used to get the total weight of the map</summary>
        ///<returns> Returns total weight</returns>
        public int Weight { get { return weight; } }
        ///<summary> Get local X</summary>
        ///<returns> Returns X index</returns>
        public int X { get { return (hashCode >> 20) & 0xFFF; } }
        ///<summary> Get local Y</summary>
        ///<returns> Returns Y index </returns>
        public int Y {get { return (hashCode >> 12) & 0xFF; } }
        ///<summary> Get local Z</summary>
        ///<returns> Returns Z index</returns>
        public int Z { get { return hashCode & 0xFFF; } }
        ///<summary> Gets all the map components registered </summary>
        public List<MapComponent> RegisteredComponents { get { return registeredComponents; } }
        #endregion

        #region Constructor / Destructor
        ///<summary>
        ///Class used to identify a cell with respect to the Map and not the world
        ///</summary>
        public MapCell()
        {
            // Initial capacity of 10 only presizes the list; more components can still be
            // registered.
            registeredComponents = new List<MapComponent>(10);
            weight = 1;
        }
        #endregion

        #region Get/Set
        /// <summary>
        /// Clears the cell of all registered components 
        /// weight 1, clears all registered components
        /// </summary>
        public void Reset()
        {
            registeredComponents.Clear();
            weight = 1;
            // After a reset the index reads as (0,0,0), so a reset cell equals any other cell at
            // the origin until a new index is set.
            hashCode = 0;
        }
        ///<summary>
        ///Method used to Clone a mapCell. called by a MapCell to 
        ///copy it's data to the passed in MapCell.
        ///</summary>
        ///<param name="c">A <see cref="MapCell"/></param>
        public void CopyTo(MapCell c)
        {
            // Index and weight are copied as they are, so the weight stays consistent with the
            // copied component list.
            c.hashCode = hashCode;
            c.weight = weight;
            // The target's old components are dropped first, so the copy holds only this cell's
            // registrations.
            c.registeredComponents.Clear();
            for (int i = 0; i < registeredComponents.Count; ++i)
                try {
                    // The component references are shared with the source, not duplicated. If an
                    // Add throws, the target keeps a partial list while its weight still matches
                    // the full source.
                    c.registeredComponents.Add(registeredComponents[i]);
                }
                catch (Exception)
                {
                    //if we fail to add, stop copying.
                    break;
                }
        }

        ///<summary>
        ///MapCell position index used by the Maps for adding game logices to the map
        ///each logic must have a unique index used for registration and unregistration.
        ///</summary>
        ///<param name="x">A <see cref="System.Int32"/></param>
        ///<param name="y">A <see cref="System.Int32"/></param>
        ///<param name="z">A <see cref="System.Int32"/></param>
        public void SetCellIndex(int x, int y, int z)
        {
            // Example: (1,2,3) packs to (1<<20)|(2<<12)|3 = 1048576 + 8192 + 3 = 1056771. X is not
            // masked: from 2048 it reaches the sign bit, which the X getter masks off, and an X
            // above 4095 does not fit and reads back wrongly through X.
            hashCode = x << 20;
            int bits = y << 12;
            // Masking keeps Y to 8 bits, so a Y of 256 packs as 0 and cannot spill into the X
            // bits.
            bits = bits & (0xFF << 12);
            hashCode |= bits;

            // Masking keeps Z to 12 bits, so a Z of 4096 packs as 0.
            bits = z; bits = bits & 0xFFF;
            hashCode |= bits;
        }
        
        ///<summary>
        ///Used to set the hashcode without breaking them up into components.
        ///performed a lot faster
        ///</summary>
        ///<param name="hc">A <see cref="System.Int32"/></param>
        public void SetHashCode(int hc)
        {
            // No range check is made here; the value must already follow the X/Y/Z bit layout for
            // the X, Y and Z getters to read back meaningful indexes.
            hashCode = hc;
        }
        #endregion
       
        #region Get/Set cell Position
        ///<summary>
        ///Getting the selected hash code
        ///</summary>
        ///<returns>A <see cref="System.Int32"/></returns>
        public override int GetHashCode()
        {
            // Because this returns the packed index, a cell used as a dictionary or hash-set key
            // must not have its index changed while it is stored there.
            return hashCode;
        }
        #endregion

        #region Get/Set
        ///<summary>
        ///Comparing
        ///</summary>
        ///<param name="obj">A <see cref="System.Object"/></param>
        ///<returns>A <see cref="System.Boolean"/></returns>
        public override bool Equals(object obj)
        {
            MapCell other = obj as MapCell;
            // Only the packed index is compared; weight and registered components are ignored.
            return other != null && hashCode == other.hashCode;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Register method used to let 
        /// this class know on collision 
        /// on cell space this component is interested in
        /// </summary>
        /// <param name="gmc">
        /// A <see cref="MapComponent"/>
        /// </param>
        /// <returns>
        /// Returns True if your component was able to be registered and not colliding 
        /// with any other components on the cell. False if your gmc is not acceptable to 
        /// collide with a component. You should not add your component back to the 
        /// MapComponent queue on false cases.
        /// </returns>
        public bool Register(MapComponent gmc)
        {
            // Every registered companion is checked, even after one has already been rejected, so
            // every conflicting pair gets its collision notification.
            bool isSafe = true;

            for (int i = 0; i < registeredComponents.Count; ++i)
            {
                MapComponent companion = registeredComponents[i];

                // A component that is already registered is not tested against itself, but it is
                // added again on success and its weight is counted again.
                if (!ReferenceEquals(companion, gmc) && !companion.IsAcceptableCellCompanion(this, gmc))
                {
                    isSafe = false;
                    // Both sides are notified, each with the other component as the argument.
                    companion.CollideMap(gmc);    //notifies
                    gmc.CollideMap(companion);
                }
            }

            // On a collision, nothing is added and the weight is left unchanged.
            if (isSafe)
            {
                weight += gmc.MapComponentDescription.Weight;
                registeredComponents.Add(gmc);
            }

            return isSafe;
        }

        ///<summary>
        ///UnRegister, some components must be notified 
        ///when they are about to be removed from MapCell
        ///</summary>
        ///<param name="gmc">A <see cref="MapComponent"/></param>
        public void Unregister(MapComponent gmc)
        {
            // Only the first matching entry is removed, and only its weight is subtracted.
            // Removing a component that is not in the cell throws rather than passing silently.
            if(registeredComponents.Remove(gmc))
                weight -= gmc.MapComponentDescription.Weight;
            else
                throw new Exception
                    ("Trying to unregister a component for a cell that is not registered");
            
        }
        ///<summary> The number of components this cell is currently registered to </summary>
        public int RegisterCount { get{ return registeredComponents.Count; } }
		///<summary>
		///Passed a MapComponent, see if this cell was registered to it. We want 
		/// to do references/value testing. Comparing Hash Codes is not exactly 
		/// great for multiple components on the same 
		///</summary>
		///<param name="gmc">A <see cref="MapComponent"/></param>
		///<returns>A <see cref="System.Boolean"/></returns>
		public bool IsRegistered(MapComponent gmc){
		    // Matching uses MapComponent.Equals rather than the cell's hash code. The loop does
		    // not stop at the first match, so the cost is always the full list.
		    bool found = false;
		    
            for (int i = 0; i < registeredComponents.Count; ++i)
                if(registeredComponents[i].Equals(gmc)) { found = true; }
            
            return found;
		}
		#endregion
    }
}
