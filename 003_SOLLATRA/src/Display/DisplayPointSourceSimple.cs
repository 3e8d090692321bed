/*
 * Holds points in an ArrayList, in insertion order, and serves them by index to a
 * DisplayPointList, with the list's SyncRoot acting as the drawing lock.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;
using SOLLATRA.Math.Geometry;
using System.Collections;
using Point = SOLLATRA.Math.Geometry.Point;

namespace SOLLATRA.Display {
    public class DisplayPointSourceSimple : IDisplayPointSource {
        ArrayList point;

        public DisplayPointSourceSimple() {
            point = new ArrayList();
        }

        public Point getPoint(int i) {
            return (Point)point[i];
        }
        
        public int DisplayCount {
            get {
                return point.Count;
            }
        }

        public void Add(Point newPoint) {
            point.Add(newPoint);
        }

        public void Remove(Point pointToRemove) {
            point.Remove(pointToRemove);
        }

        public void Remove(int i) {
            point.RemoveAt(i);
        }

        /// <summary>
        /// DisplayPointList.draw locks this object. Add and Remove take no lock themselves, so a
        /// caller that changes points while drawing runs on another thread must lock it too.
        /// </summary>
        public object GetLock() {
            return point.SyncRoot;
        }

        public string StatusStr(int i) {
            return "";
        }
        
        public uint StatusStrCount() {
            return 0;
        }

        /// <summary>
        /// Always returns the MaxValue sentinel. Nothing is tracked, so ResetLastDisplayPoint has
        /// nothing to clear.
        /// </summary>
        public PointF lastDisplayPoint() {
            return new PointF(float.MaxValue, float.MaxValue);
        }

        public void ResetLastDisplayPoint() {
            
        }
    }
}
