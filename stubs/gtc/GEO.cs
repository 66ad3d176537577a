// Ersatz für die gtc-Bibliothek (Geometrie), in keiner Registry verfügbar:
// nur die Typen und Member, die obmeno aufruft. Richtungswinkel in gon (400 je Vollkreis), im Uhrzeigersinn ab +Y.
using System;
using System.Collections.Generic;
using System.Linq;

namespace gtc.GEO
{
    public class Point3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point3D() { }
        public Point3D(Point3D clPoint) { Set(clPoint); }
        public Point3D(double dX, double dY, double dZ) { X = dX; Y = dY; Z = dZ; }

        public void Set(Point3D clPoint) { X = clPoint.X; Y = clPoint.Y; Z = clPoint.Z; }
        public void Add(Point3D clPoint) { X += clPoint.X; Y += clPoint.Y; Z += clPoint.Z; }
        public void Divide(int nDivisor) { X /= nDivisor; Y /= nDivisor; Z /= nDivisor; }

        public double Distance2D(Point3D clPoint) { return Math.Sqrt(Math.Pow(clPoint.X - X, 2) + Math.Pow(clPoint.Y - Y, 2)); }
        public double Distance3D(Point3D clPoint) { return Math.Sqrt(Math.Pow(Distance2D(clPoint), 2) + Math.Pow(clPoint.Z - Z, 2)); }

        /// <summary>
        /// Verschiebt den Punkt um dOffset weiter auf der Geraden von clFrom durch den Punkt
        /// </summary>
        public void AddOffset3D(Point3D clFrom, double dOffset)
        {
            double dFactor = dOffset / Distance3D(clFrom);
            X += (X - clFrom.X) * dFactor;
            Y += (Y - clFrom.Y) * dFactor;
            Z += (Z - clFrom.Z) * dFactor;
        }

        public double Richtungswinkel(Point3D clTo) { return gtcGeo.Richtungswinkel(this, clTo); }

        public override bool Equals(object obj)
        {
            Point3D clPoint = obj as Point3D;
            return clPoint != null && clPoint.X == X && clPoint.Y == Y && clPoint.Z == Z;
        }

        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
    }

    public class Line3D
    {
        public Line3D(Point3D clPkt1, Point3D clPkt2) { Pkt1 = clPkt1; Pkt2 = clPkt2; }

        public Point3D Pkt1 { get; set; }
        public Point3D Pkt2 { get; set; }
    }

    public class PolyLine3D : List<Point3D>
    {
        public PolyLine3D() { }

        public PolyLine3D(PolyLine3D clPoly)
        {
            foreach (Point3D clPoint in clPoly) Add(new Point3D(clPoint));
            Closed = clPoly.Closed;
        }

        public bool Closed { get; set; }

        public void Invers() { Reverse(); }

        public void Append(PolyLine3D clPoly)
        {
            foreach (Point3D clPoint in clPoly) Add(new Point3D(clPoint));
        }

        /// <summary>
        /// Vorzeichenbehaftete Grundrissfläche (positiv gegen den Uhrzeigersinn)
        /// </summary>
        public double Area
        {
            get
            {
                double dArea = 0.0;
                for (int i = 0; i < Count; i++)
                    dArea += this[i].X * this[(i + 1) % Count].Y - this[(i + 1) % Count].X * this[i].Y;
                return dArea / 2.0;
            }
        }

        public double Length3D()
        {
            double dLength = 0.0;
            for (int i = 1; i < Count; i++) dLength += this[i - 1].Distance3D(this[i]);
            if (Closed && Count > 2) dLength += this[Count - 1].Distance3D(this[0]);
            return dLength;
        }

        /// <summary>
        /// Grundrissabstand zur Polylinie mit Lotfußpunkt auf der nächsten Kante (nIndex: deren Anfangspunkt);
        /// bOnLine ist false, wenn der Lotfußpunkt vor dem Anfang oder hinter dem Ende liegt
        /// </summary>
        public double Distance2D_EX(Point3D clPoint, ref Point3D clFoot, out int nIndex, out bool bOnLine)
        {
            int nSegments = Closed ? Count : Count - 1;
            double dBest = double.MaxValue, dBestT = 0.0;
            nIndex = -1;
            for (int i = 0; i < nSegments; i++)
            {
                double t = Parameter(clPoint, i);
                double dDist = clPoint.Distance2D(PointAt(i, Math.Max(0.0, Math.Min(1.0, t))));
                if (dDist < dBest) { dBest = dDist; dBestT = t; nIndex = i; }
            }
            bOnLine = Closed || !((nIndex == 0 && dBestT < 0.0) || (nIndex == nSegments - 1 && dBestT > 1.0));
            clFoot = PointAt(nIndex, bOnLine ? Math.Max(0.0, Math.Min(1.0, dBestT)) : dBestT);
            return clPoint.Distance2D(clFoot);
        }

        private double Parameter(Point3D clPoint, int i)
        {
            Point3D a = this[i], b = this[(i + 1) % Count];
            double dx = b.X - a.X, dy = b.Y - a.Y, dLen2 = dx * dx + dy * dy;
            return dLen2 > 0.0 ? ((clPoint.X - a.X) * dx + (clPoint.Y - a.Y) * dy) / dLen2 : 0.0;
        }

        private Point3D PointAt(int i, double t)
        {
            Point3D a = this[i], b = this[(i + 1) % Count];
            return new Point3D(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y), a.Z + t * (b.Z - a.Z));
        }

        /// <summary>
        /// Entfernt innere Punkte, an denen sich die Richtung um weniger als dMaxWkl (gon) ändert
        /// </summary>
        public void PunkteAusduennen_2D(double dMaxWkl)
        {
            int i = 1;
            while (i < Count - 1)
            {
                double dKnick = gtcGeo.Richtungswinkel(this[i], this[i + 1]) - gtcGeo.Richtungswinkel(this[i - 1], this[i]);
                if (Math.Abs((dKnick % 400 + 600) % 400 - 200) < dMaxWkl) RemoveAt(i);
                else i++;
            }
        }

        /// <summary>
        /// Entfernt innere Punkte, die weniger als dToleranz von der Geraden zwischen ihren Nachbarn entfernt liegen
        /// </summary>
        public void PunkteAusduennen_3D(double dToleranz)
        {
            int i = 1;
            while (i < Count - 1)
            {
                Point3D a = this[i - 1], b = this[i + 1], p = this[i];
                double ux = b.X - a.X, uy = b.Y - a.Y, uz = b.Z - a.Z, vx = p.X - a.X, vy = p.Y - a.Y, vz = p.Z - a.Z;
                double dCross = Math.Sqrt(Math.Pow(uy * vz - uz * vy, 2) + Math.Pow(uz * vx - ux * vz, 2) + Math.Pow(ux * vy - uy * vx, 2));
                if (dCross / a.Distance3D(b) < dToleranz) RemoveAt(i);
                else i++;
            }
        }
    }

    public static class gtcGeo
    {
        public static double Richtungswinkel(Point3D clFrom, Point3D clTo)
        {
            double dWinkel = Math.Atan2(clTo.X - clFrom.X, clTo.Y - clFrom.Y) * 200.0 / Math.PI;
            return dWinkel < 0.0 ? dWinkel + 400.0 : dWinkel;
        }

        /// <summary>
        /// Winkel in clPkt2 von der Richtung nach clPkt1 im Uhrzeigersinn bis zur Richtung nach clPkt3 (gon)
        /// </summary>
        public static double Brechungswinkel(Point3D clPkt1, Point3D clPkt2, Point3D clPkt3)
        {
            double dWinkel = Richtungswinkel(clPkt2, clPkt3) - Richtungswinkel(clPkt2, clPkt1);
            return dWinkel < 0.0 ? dWinkel + 400.0 : dWinkel;
        }

        /// <summary>
        /// Richtungswinkel (gon, im Uhrzeigersinn ab +Y) als mathematischer Winkel (Bogenmaß, gegen den Uhrzeigersinn ab +X)
        /// </summary>
        public static double RichtWklGon2MathCCRad(double dRichtWkl)
        {
            double dRad = (100.0 - dRichtWkl) * Math.PI / 200.0;
            return dRad < 0.0 ? dRad + 2 * Math.PI : dRad;
        }
    }
}

namespace gtc.GEO.gtcTools
{
    public class gtcEllipse
    {
        // Mittelpunkt und Halbachse (beim Kreis der Radius)
        public double m_dX, m_dY, m_dA;

        /// <summary>
        /// Kreis nach kleinsten Quadraten durch mindestens drei Punkte (bEllipse: obmeno fragt nur den Kreis an);
        /// 0 bei Erfolg, sonst: die Punkte bestimmen keinen Kreis
        /// </summary>
        public int Ausgleichung(List<Point3D> liPoints, bool bEllipse)
        {
            if (liPoints.Count < 3) return 1;

            // Schwerpunkt abziehen: die Landeskoordinaten sind groß
            double dMx = liPoints.Average(p => p.X), dMy = liPoints.Average(p => p.Y);
            double dUU = 0, dUV = 0, dVV = 0, dUR = 0, dVR = 0, dR = 0;
            foreach (Point3D clPoint in liPoints)
            {
                double u = clPoint.X - dMx, v = clPoint.Y - dMy, r = u * u + v * v;
                dUU += u * u; dUV += u * v; dVV += v * v; dUR += u * r; dVR += v * r; dR += r;
            }
            double dDet = dUU * dVV - dUV * dUV;
            if (dDet <= 1e-12 * (dUU + dVV) * (dUU + dVV)) return 2;

            // u² + v² + D u + E v + F = 0
            double dD = -(dUR * dVV - dVR * dUV) / dDet;
            double dE = -(dVR * dUU - dUR * dUV) / dDet;
            double dF = -dR / liPoints.Count;
            m_dX = dMx - dD / 2.0;
            m_dY = dMy - dE / 2.0;
            m_dA = Math.Sqrt(dD * dD / 4.0 + dE * dE / 4.0 - dF);
            return 0;
        }
    }
}
