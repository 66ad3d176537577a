// Ersatz für die gtc-Bibliothek (Schnitte im Grundriss), in keiner Registry verfügbar.
using gtc.GEO;

namespace gtc.TG
{
    public class LINE_2D
    {
        public Point3D p1 = new Point3D();
        public Point3D p2 = new Point3D();
    }

    public static class CLgtcTG
    {
        public enum gtcIntersectionPosition { STD_OUT, STD_ON }

        /// <summary>
        /// Schnitt der Geraden durch l1 und l2 im Grundriss: false bei parallelen Geraden, sonst der Schnittpunkt in clResult;
        /// ePosition ist STD_ON, wenn er auf beiden Strecken liegt
        /// </summary>
        public static bool intersect_ls_where(LINE_2D l1, LINE_2D l2, Point3D clResult, ref gtcIntersectionPosition ePosition)
        {
            double d1x = l1.p2.X - l1.p1.X, d1y = l1.p2.Y - l1.p1.Y;
            double d2x = l2.p2.X - l2.p1.X, d2y = l2.p2.Y - l2.p1.Y;
            double dDen = d1x * d2y - d1y * d2x;
            if (dDen == 0.0) return false;

            double dx = l2.p1.X - l1.p1.X, dy = l2.p1.Y - l1.p1.Y;
            double t = (dx * d2y - dy * d2x) / dDen;
            double u = (dx * d1y - dy * d1x) / dDen;
            clResult.X = l1.p1.X + t * d1x;
            clResult.Y = l1.p1.Y + t * d1y;
            ePosition = t >= 0.0 && t <= 1.0 && u >= 0.0 && u <= 1.0 ? gtcIntersectionPosition.STD_ON : gtcIntersectionPosition.STD_OUT;
            return true;
        }
    }
}
