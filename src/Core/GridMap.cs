using System;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// The board grid, which JsonUtility cannot write as a two-dimensional array, saved as its side
    /// length and all its values, index x*width+y.
    /// </summary>
    [Serializable]
    public class GridMap : ISerializationCallbackReceiver
    {
        public int[,] mapLayout;
        public int width;
        public int[] cells;

        public void OnBeforeSerialize()
        {
            width = mapLayout == null ? 0 : mapLayout.GetLength(0);
            cells = new int[width * width];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < width; y++)
                {
                    cells[x * width + y] = mapLayout[x, y];
                }
            }
        }

        public void OnAfterDeserialize()
        {
            mapLayout = new int[width, width];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < width; y++)
                {
                    mapLayout[x, y] = cells[x * width + y];
                }
            }
        }
    }
}
