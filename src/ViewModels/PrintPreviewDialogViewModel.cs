/*
 * Builds a print preview for a list of images and sends it to a chosen printer. The constructor
 * fills the queue list from the local print server and selects the first queue. That queue's
 * setter reloads the orientation and paper-size lists, resets both selections to zero and rebuilds
 * the document. Each later change to paper size, orientation, scale or margin rebuilds the whole
 * FixedDocument, one page per image. Print hands that document and its print ticket to the
 * selected queue.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System;

namespace Tumbleweed.ViewModels
{
    internal sealed class PrintPreviewDialogViewModel : INotifyPropertyChanged
    {
        #region Event

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public properties

        public ObservableCollection<PrintQueue> PrintQueues { get; private set; } = new ObservableCollection<PrintQueue>();

        public int SelectedPrintQueueIndex
        {
            get { return selectedPrintQueueIndex; }
            set
            {
                if (selectedPrintQueueIndex != value)
                {
                    selectedPrintQueueIndex = value;
                    UpdatePageOrientations();
                    UpdatePageMediaSizes();
                    // Orientation is reset before paper size, so the first of these rebuilds runs
                    // while the paper-size index is still -1 on first use, or past the end of a
                    // shorter new list; the try in UpdateDocument absorbs that.
                    SelectedPageOrientationInfoIndex = 0;
                    SelectedPageMediaSizeIndex = 0;
                    UpdateDocument();
                    NotifyPropertyChanged();
                }
            }
        }

        public ObservableCollection<PageOrientationInfo> PageOrientations { get; private set; } = new ObservableCollection<PageOrientationInfo>();

        public int SelectedPageMediaSizeIndex
        {
            get { return selectedPageMediaSizeIndex; }
            set
            {
                if (selectedPageMediaSizeIndex != value)
                {
                    selectedPageMediaSizeIndex = value;
                    UpdateDocument();
                    NotifyPropertyChanged();
                }
            }
        }

        public ObservableCollection<PageMediaSize> PageMediaSizes { get; private set; } = new ObservableCollection<PageMediaSize>();

        public int SelectedPageOrientationInfoIndex
        {
            get { return selectedPageOrientationInfoIndex; }
            set
            {
                if (selectedPageOrientationInfoIndex != value)
                {
                    selectedPageOrientationInfoIndex = value;
                    UpdateDocument();
                    NotifyPropertyChanged();
                }
            }
        }

        public FixedDocument Document
        {
            get { return document; }
            set
            {
                if (document != value)
                {
                    document = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public double DiagramScale
        {
            get { return diagramScale; }
            set
            {
                if (diagramScale != value)
                {
                    diagramScale = value;
                    UpdateDocument();
                    NotifyPropertyChanged();
                }
            }
        }

        public double PageMargin
        {
            get { return pageMargin; }
            set
            {
                if(pageMargin != value)
                {
                    pageMargin = value;
                    UpdateDocument();
                    NotifyPropertyChanged();
                }
            }
        }

        public const double DiagramScaleStep = 0.1;

        #endregion

        #region Public methods

        public PrintPreviewDialogViewModel(IList<ImageSource> imageSourceList)
        {
            this.imageSourceList = imageSourceList;

            var printserver = new LocalPrintServer();
            foreach (var queue in printserver.GetPrintQueues())
            {
                PrintQueues.Add(queue);
            }
            SelectedPrintQueueIndex = 0;
        }

        /// <summary>
        /// Rebuilds the preview from scratch. The FixedDocument's print ticket carries the selected
        /// paper size and orientation at high quality, and each image gets its own FixedPage with
        /// the image placed at the top-left margin.
        /// </summary>
        public void UpdateDocument()
        {
            // An out-of-range selection index ends the rebuild without changing Document, so the
            // previous preview stays shown.
            try
            {
                // With the default PageMargin of 10 this gives a margin of about 37.8 units on
                // every side.
                double margin = PageMargin * 3.7795275590551185;

                PageOrientation pageOrientation = PageOrientations[SelectedPageOrientationInfoIndex].PageOrientation;
                PageMediaSize pageMediaSize = PageMediaSizes[SelectedPageMediaSizeIndex];

                // Landscape swaps the media dimensions, e.g. a media size of 800 by 1100 becomes a
                // page 1100 wide and 800 high.
                Size pageSize = pageOrientation == PageOrientation.Portrait ?
                    new Size(pageMediaSize.Width.Value, pageMediaSize.Height.Value) :
                    new Size(pageMediaSize.Height.Value, pageMediaSize.Width.Value);

                PrintTicket printTicket = new PrintTicket
                {
                    PageMediaSize = pageMediaSize,
                    PageOrientation = pageOrientation,
                    OutputQuality = OutputQuality.High
                };

                FixedDocument document = new FixedDocument
                {
                    PrintTicket = printTicket
                };

                // loop over images
                foreach (var imageSource in imageSourceList)
                {
                    // The content box is the page minus the margin on all four sides; an 800 by
                    // 1100 page with a 37.8 margin gives about 724.4 by 1024.4.
                    var page = new FixedPage()
                    {
                        Width = pageSize.Width,
                        Height = pageSize.Height,
                        ContentBox = new Rect(margin, margin, pageSize.Width - 2.0 * margin, pageSize.Height - 2.0 * margin),
                        PrintTicket = document.PrintTicket
                    };

                    // Layout size is the image size capped to the content box in each dimension,
                    // e.g. a 1000 by 500 image in a 724.4 by 1024.4 box is measured and arranged
                    // at 724.4 by 500.
                    Size printedSize = new Size(Math.Min(imageSource.Width, page.ContentBox.Width), Math.Min(imageSource.Height, page.ContentBox.Height));

                    // The scale is a layout transform, so it changes the space the image takes in
                    // layout, not only how it is drawn.
                    var image = new Image
                    {
                        Source = imageSource,
                        Height = imageSource.Height,
                        Width = imageSource.Width,
                        LayoutTransform = new ScaleTransform(DiagramScale, DiagramScale)
                    };

                    image.Measure(printedSize);
                    image.Arrange(new Rect(printedSize));

                    FixedPage.SetLeft(image, margin);
                    FixedPage.SetTop(image, margin);

                    page.Children.Add(image);

                    // A FixedPage joins FixedDocument.Pages only wrapped in a PageContent, and
                    // IAddChild sets that child from code.
                    PageContent pageContent = new PageContent();
                    ((IAddChild)pageContent).AddChild(page);
                    document.Pages.Add(pageContent);
                }

                // Assigning through the property raises PropertyChanged, so bindings to Document
                // see the new pages.
                Document = document;
            }
            catch(ArgumentOutOfRangeException)
            {
            }
        }

        /// <summary>
        /// Each step goes through the DiagramScale setter, so the preview is rebuilt; a scale of
        /// 1.0 becomes about 1.1.
        /// </summary>
        public void IncrementDiagramScale()
        {
            DiagramScale += DiagramScaleStep;
        }

        public void DecrementDiagramScale()
        {
            DiagramScale -= DiagramScaleStep;
        }

        /// <summary>
        /// Prints the last built document with its own print ticket, so UpdateDocument must have
        /// succeeded at least once, since the document field starts null.
        /// </summary>
        public void Print()
        {
            PrintDialog printDialog = new PrintDialog
            {
                PrintTicket = document.PrintTicket as PrintTicket,
                PrintQueue = PrintQueues[SelectedPrintQueueIndex]
            };

            printDialog.PrintDocument(document.DocumentPaginator, "Схема");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Independent of the printer: always refilled with the same two entries, Portrait at index
        /// 0 and Landscape at index 1.
        /// </summary>
        private void UpdatePageOrientations()
        {
            PageOrientations.Clear();

            PageOrientations.Add(
                new PageOrientationInfo
                {
                    PageOrientation = PageOrientation.Portrait,
                    Name = "Книжная"
                }
            );

            PageOrientations.Add(
                new PageOrientationInfo
                {
                    PageOrientation = PageOrientation.Landscape,
                    Name = "Альбомная"
                }
            );
        }

        /// <summary>
        /// Only sizes the selected queue reports in its print capabilities are listed, so a
        /// paper-size index is meaningful for that printer alone.
        /// </summary>
        private void UpdatePageMediaSizes()
        {
            PrintCapabilities printCapabilities = PrintQueues[SelectedPrintQueueIndex].GetPrintCapabilities();

            PageMediaSizes.Clear();
            foreach (var pms in printCapabilities.PageMediaSizeCapability)
            {
                PageMediaSizes.Add(pms);
            }
        }

        #endregion

        #region Private fields

        public sealed class PageOrientationInfo
        {
            public PageOrientation PageOrientation { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Starting at -1 makes the constructor's assignment of 0 count as a change, so the setter
        /// runs and fills the lists.
        /// </summary>
        private int selectedPrintQueueIndex = -1;
        private int selectedPageMediaSizeIndex = -1;
        private int selectedPageOrientationInfoIndex = -1;

        private double diagramScale = 1.0;
        private double pageMargin = 10.0;

        private FixedDocument document;
        private IList<ImageSource> imageSourceList;

        public void NotifyPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
