/*
 * A UserControl that shows one byte of a bit array as eight boxes labelled with bit indices
 * StartBit to StartBit + 7. Each IoData change copies those eight bits into the boxes' Tag values.
 * A left-button release on a box raises OnWritingBit with that bit's absolute index and the
 * inverse of its shown value, and the subscriber performs the write. StartBit has to be set before
 * IoData, because only an IoData change updates the tags.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace KsTuning
{
    /// <summary>
    /// Interaction logic for ByteIO.xaml
    /// </summary>
    public partial class ByteIO : UserControl
    {
        /// <summary>
        /// This is a plain field, not a dependency property, so StartBit cannot be bound and
        /// changing it does not re-read IoData.
        /// </summary>
        int _startBit;
        public ByteIO()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The control only requests a write through this event; it never changes IoData itself.
        /// </summary>
        public event EventHandler<WriteBitEventArg> OnWritingBit;

        /// <summary>
        /// Assigning a new array triggers the update, but changing elements of the same array does
        /// not, because the property value stays the same.
        /// </summary>
        public bool[] IoData
        {
            get { return (bool[])GetValue(IoDataProperty); }
            set { SetValue(IoDataProperty, value); }
        }


        /// <summary>
        /// Labels the boxes with consecutive indices; for example, StartBit 16 labels them 16 to
        /// 23.
        /// </summary>
        public int StartBit
        {
            get => _startBit;
            set
            {
                _startBit = value;

                text1.Text = _startBit.ToString();
                text2.Text = (_startBit + 1).ToString();
                text3.Text = (_startBit + 2).ToString();
                text4.Text = (_startBit + 3).ToString();
                text5.Text = (_startBit + 4).ToString();
                text6.Text = (_startBit + 5).ToString();
                text7.Text = (_startBit + 6).ToString();
                text8.Text = (_startBit + 7).ToString();
            }
        }

        // Using a DependencyProperty as the backing store for IoData.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IoDataProperty =
            DependencyProperty.Register("IoData", typeof(bool[]), typeof(ByteIO),
          new FrameworkPropertyMetadata(new bool[8], FrameworkPropertyMetadataOptions.None,
          (s, e) =>
          {
              // Runs on every IoData change; a 16-element array with StartBit 16 fails the length
              // check and leaves the tags unchanged.
              var one = (ByteIO)s;
              if (one.IoData.Count() < one.StartBit + 8)
                  return;

              // Each Tag holds a boxed bool, which the click handler casts back and inverts.
              one.box1.Tag = one.IoData[one.StartBit];
              one.box2.Tag = one.IoData[one.StartBit + 1];
              one.box3.Tag = one.IoData[one.StartBit + 2];
              one.box4.Tag = one.IoData[one.StartBit + 3];
              one.box5.Tag = one.IoData[one.StartBit + 4];
              one.box6.Tag = one.IoData[one.StartBit + 5];
              one.box7.Tag = one.IoData[one.StartBit + 6];
              one.box8.Tag = one.IoData[one.StartBit + 7];
          }));

        private void StackPanel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A disabled control raises no write request.
            if (!IsEnabled)
            {
                return;
            }

            // OriginalSource is the deepest element that was hit, so a click on a child inside a
            // box matches none of these branches.
            if (e.OriginalSource == box1)
            {
                // The control requests the opposite of the shown state; for example, with StartBit
                // 8 and box1 showing true, it raises bit 8 with value false.
                RaiseWriteBitEvent(this.StartBit, !(bool)box1.Tag);
            }
            else if (e.OriginalSource == box2)
            {
                RaiseWriteBitEvent(StartBit + 1, !(bool)box2.Tag);
            }
            else if (e.OriginalSource == box3)
            {
                RaiseWriteBitEvent(StartBit + 2, !(bool)box3.Tag);
            }
            else if (e.OriginalSource == box4)
            {
                RaiseWriteBitEvent(StartBit + 3, !(bool)box4.Tag);
            }
            else if (e.OriginalSource == box5)
            {
                RaiseWriteBitEvent(StartBit + 4, !(bool)box5.Tag);
            }
            else if (e.OriginalSource == box6)
            {
                RaiseWriteBitEvent(StartBit + 5, !(bool)box6.Tag);
            }
            else if (e.OriginalSource == box7)
            {
                RaiseWriteBitEvent(StartBit + 6, !(bool)box7.Tag);
            }
            else if (e.OriginalSource == box8)
            {
                RaiseWriteBitEvent(StartBit + 7, !(bool)box8.Tag);
            }
        }

        /// <summary>
        /// If nobody has subscribed, the click is dropped without any effect.
        /// </summary>
        private void RaiseWriteBitEvent(int bit, bool value)
        {
            OnWritingBit?.Invoke(this, new WriteBitEventArg(bit, value));
        }
    }

    /// <summary>
    /// Bit is the absolute index into IoData, not the 0 to 7 position within the byte.
    /// </summary>
    public class WriteBitEventArg
        {
        public WriteBitEventArg(int bit, bool value)
        {
            Bit = bit;
            Value = value;
        }

        public int Bit { get; private set; }
        public bool Value { get; private set; }
     }
}
