// Stand-in für die CAD-Komponente VectorDraw (nicht in einer Registry verfügbar):
// die Sammlungen des Dokuments und die Auswahl über einen Filter.
using System;
using System.Collections.Generic;
using System.Linq;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace VectorDraw.Professional.vdCollections
{
    public class vdLayers : List<vdLayer>
    {
        public vdLayer FindName(string csName)
        {
            return Find(l => string.Equals(l.Name, csName, StringComparison.OrdinalIgnoreCase));
        }

        public vdLayer Add(string csName)
        {
            vdLayer clLayer = new vdLayer { Name = csName };
            Add(clLayer);
            return clLayer;
        }
    }

    public class vdLayouts : List<vdLayout>
    {
        private readonly vdDocument m_Document;

        internal vdLayouts(vdDocument clDocument) { m_Document = clDocument; }

        public vdLayout FindName(string csName)
        {
            return Find(l => string.Equals(l.Name, csName, StringComparison.OrdinalIgnoreCase));
        }

        public vdLayout Add(string csName)
        {
            vdLayout clLayout = new vdLayout(m_Document, csName);
            Add(clLayout);
            return clLayout;
        }

        public void RemoveItem(vdLayout clLayout) { Remove(clLayout); }
    }

    /// <summary>
    /// Die Figuren eines Layouts; jede hinzugefügte Figur erhält eine eigene Kennung
    /// </summary>
    public class vdEntities : List<vdFigure>
    {
        public void AddItem(vdFigure clFigure)
        {
            clFigure.Handle = new vdHandle();
            Add(clFigure);
        }
    }

    public class vdImages : List<vdImageDef>
    {
        public vdImageDef Add(string csFileName)
        {
            vdImageDef clImage = new vdImageDef { FileName = csFileName };
            Add(clImage);
            return clImage;
        }
    }

    public class vdStringArray : List<string>
    {
        public void AddItem(string csItem) { Add(csItem); }
    }

    public class vdSelection : List<vdFigure>
    {
        private vdDocument m_Document;

        /// <summary>
        /// This stub ignores the name argument, whereas a VectorDraw selection keeps it as the name
        /// of the selection set.
        /// </summary>
        public vdSelection(string csName) { }

        public void SetUnRegisterDocument(vdDocument clDocument) { m_Document = clDocument; }

        /// <summary>
        /// Wählt die nicht gelöschten Figuren des Dokuments, deren Typname und Layer im Filter stehen
        /// </summary>
        public void FilterSelect(vdFilterObject clFilter)
        {
            Clear();
            AddRange(m_Document.Figures.Where(f => !f.Deleted && clFilter.Types.Contains(f.GetType().Name)
                && f.Layer != null && clFilter.Layers.Contains(f.Layer.Name)));
        }
    }
}
