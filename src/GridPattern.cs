/*
 * Builds named sets of cell offsets around a center cell that describe shapes on the grid. Small
 * fixed shapes are read from integer arrays by FromArray, and the two grid-spanning shapes are
 * generated from the grid size. InitPatternsForGrid fills the shared static Patterns dictionary
 * once, so Patterns stays null until it has been called.
 */
using System.Collections.Generic;
using Engine;
using System;

namespace Collapsing
{
    public class GridPattern
    {
        /// <summary>
        /// Shared by every caller and keyed by names such as SmallSquare and FullX; it is filled
        /// only by InitPatternsForGrid.
        /// </summary>
        public static Dictionary<string, GridPattern> Patterns;

        private List<Point> positions;

        /// <summary>
        /// Once true, later InitPatternsForGrid calls return without rebuilding, so the first
        /// call's grid size fixes the FullT and FullX arm lengths.
        /// </summary>
        public static bool Initialized = false;

        /// <summary>
        /// Gets or sets the positions.
        /// </summary>
        /// <value>The positions.</value>
        public List<Point> Positions
        {
            get{ return positions; }
            set{ positions = value; }
        }

        /// <summary>
        /// Builds a pattern from an array, relative to its center cell.
        /// 1 = Center
        /// 0 = Not included
        /// 2 = Included
        /// </summary>
        /// <returns>The pattern.</returns>
        /// <param name="Pattern">Pattern.</param>
        public static GridPattern FromArray(int[ , ] Pattern)
        {
            List<Point> newPositions = new List<Point>();

            List<Point> rawPositions = new List<Point>();

            Point center = new Point();

            for (int height = 0; height < Pattern.GetLength(0); height++)
            {
                for (int width = 0; width < Pattern.GetLength(1); width++)
                {
                    // Any cell below 1 is skipped, and every cell of 1 or more becomes part of the
                    // pattern, the center included.
                    if (Pattern[height, width] < 1)
                        continue;

                    rawPositions.Add(new Point(height, width));

                    // If several cells hold 1, the last one in row-major order becomes the center.
                    if (Pattern[height, width] == 1)
                        center = new Point(height, width);

                }
            }

            foreach (Point pt in rawPositions)
            {
                // X comes from the row and Y from the column. In SmallT the center at (1,1) turns
                // the top cell (0,1) into offset (-1,0) and the center itself into (0,0).
                newPositions.Add(new Point( pt.X - center.X, pt.Y - center.Y));
            }

            return new GridPattern(){Positions = newPositions};
        }

        public static GridPattern FromPoints(List<Point> Positions) {
            // The given list is stored without copying, so later changes to it change the pattern.
            return new GridPattern(){Positions = Positions};
        }

        public static void InitPatternsForGrid(int width, int height) {
            if (!Initialized) {
                Initialized = true;
                Patterns = new Dictionary<string, GridPattern>();
                
                Patterns.Add("SmallSquare", FromArray( new int[,]{ { 2, 2, 2}, 
                    { 2, 1, 2},
                    { 2, 2, 2}
                }));
                
                Patterns.Add("TwoSquare", FromArray( new int[,]{ { 2, 2, 2, 2, 2}, 
                    { 2, 2, 2, 2, 2},
                    { 2, 2, 1, 2, 2},
                    { 2, 2, 2, 2, 2},
                    { 2, 2, 2, 2, 2}
                }));
                
                Patterns.Add("ThreeSquare", FromArray( new int[,]{ { 2, 2, 2, 2, 2, 2, 2}, 
                    { 2, 2, 2, 2, 2, 2, 2},
                    { 2, 2, 2, 2, 2, 2, 2},
                    { 2, 2, 2, 1, 2, 2, 2},
                    { 2, 2, 2, 2, 2, 2, 2},
                    { 2, 2, 2, 2, 2, 2, 2},
                    { 2, 2, 2, 2, 2, 2, 2}
                }));

           

                Patterns.Add("SmallT", FromArray(new int[,] {{0, 2, 0},
                                                             {2, 1, 2},
                                                             {0, 2, 0}}));

                // Unlike the array patterns, the generated FullT and FullX leave out the (0,0)
                // center offset.
                Patterns.Add("FullT", GenerateFullTGridPattern(width, height));

                Patterns.Add("FullX", GenerateFullXGridPattern(width, height));

          
            }
        }

        private static GridPattern GenerateFullXGridPattern(int gridWidth, int gridHeight) {
            List<Point> points = new List<Point>();

            double diagonalLength = Math.Sqrt(gridWidth * gridWidth + gridHeight * gridHeight);

            // For a 3 by 4 grid the diagonal is 5, so i runs from 1 to 4 and the pattern holds 16
            // diagonal offsets.
            int halfSegments = ((int)Math.Ceiling(diagonalLength));

            for (int i = 1; i < halfSegments; i++)
            {
                points.Add(new Point(i, i));
                points.Add(new Point(-i, i));
                points.Add(new Point(-i, -i));
                points.Add(new Point(i, -i));
            }

            return FromPoints(points);
            
        }

        private static GridPattern GenerateFullTGridPattern(int gridWidth, int gridHeight) {
            List<Point> points = new List<Point>();

            // X arms reach gridWidth - 1 and Y arms reach gridHeight - 1, so a width of 3 gives
            // (±1,0) and (±2,0).
            for (int i = 1; i < gridWidth; i++) {
                points.Add(new Point(i, 0));
                points.Add(new Point(-i, 0));
            }

            for (int i = 1; i < gridHeight; i++) {
                points.Add(new Point(0, i));
                points.Add(new Point(0, -i));
            }

            return FromPoints(points);
        }
    }
}
