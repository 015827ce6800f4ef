/*
 * Edits the shape of a PLC array as three upper bounds typed as text. Each text input is parsed to
 * a nullable int and checked by its own rule, and the sizes, totals and range warnings are all
 * derived from these inputs. Each input setter first raises change notices for the properties that
 * depend on it, then validates, then raises the range properties, which read the fresh error
 * state. ResultInfo keeps the info passed in until OkCommand replaces it with the edited shape, or
 * with a default one in scalar mode.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;
using MvvmValidation;
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Edits the three upper bounds of an array. A max of 0 marks a dimension as unused, and the
    /// size of each dimension is max+1.
    /// </summary>
    public class ArrayInfoEditorVM : ValidatableViewModel
    {
        /// <summary>
        /// Inclusive upper limit for each dimension's max input in the range rules. It applies to
        /// each bound on its own, not to the product.
        /// </summary>
        const int MAX_ARRAY_SIZE = 100000000;

        /// <summary>
        /// Bit capacity that TotalBits is compared against in IsOutOfRange and that OutOfRangeInfo
        /// reports.
        /// </summary>
        private readonly int _availableBits;
        /// <summary>
        /// Width of one element in bits. TotalBits multiplies the element count by it.
        /// </summary>
        private readonly int _typeSizeInBit;

        /// <summary>
        /// When true, every dimension rule passes, and OkCommand ignores the inputs.
        /// </summary>
        private bool _isScalar;

        /// <summary>
        /// Holds the caller's info until OkCommand runs, so a cancelled dialog returns it
        /// unchanged.
        /// </summary>
        private PlcArrayInfo _resultInfo;

        /// <summary>
        /// 构造含数组信息的 ArrayInfoEditorVM 类
        /// </summary>
        public ArrayInfoEditorVM(PlcArrayInfo arrayInfo, int availableBits, int typeSizeInBit)
        {
            // Rejects a null info first, since the IsScalar and dimension reads below dereference
            // it.
            ResultInfo = arrayInfo ?? throw new ArgumentNullException();

            _availableBits = availableBits;
            _typeSizeInBit = typeSizeInBit;

            // The inputs are assigned before any rule is added, so these assignments are not
            // checked against the dimension rules.
            IsScalar = arrayInfo.IsScalar;
            // A scalar starts with every bound at "0", so switching to array mode begins from an
            // empty shape.
            Dimension1MaxInput = IsScalar ? "0" : arrayInfo.Dimension1Max.ToString();
            Dimension2MaxInput = IsScalar ? "0" : arrayInfo.Dimension2Max.ToString();
            Dimension3MaxInput = IsScalar ? "0" : arrayInfo.Dimension3Max.ToString();

            // Dimension 1 may be 0 only while dimensions 2 and 3 are both 0.
            Validator.AddRule(nameof(Dimension1MaxInput),
                () =>
                {
                    if (IsScalar)
                        return new RuleResult();

                    // Text that is empty or not a number, or that lies outside 0..MAX_ARRAY_SIZE,
                    // fails here before the order check.
                    var result = RuleResultHelper.AssertBetween_andNotNull(Dimension1MaxInputVal, 0, MAX_ARRAY_SIZE);
                    if (result.HasError())
                        return result;


                    // Dimensions must be filled in order. If dimension 2 or 3 is used, dimension 1
                    // must be above 0. A null value in the sum makes it null, and the check is
                    // then skipped.
                    if (Dimension2MaxInputVal + Dimension3MaxInputVal > 0)
                    {
                        // Example: inputs "0", "3", "0" give a sum of 3, so dimension 1 must be
                        // above 0 and reports an error.
                        return RuleResultHelper.AssertLarger0(Dimension1MaxInputVal);
                    }

                    return result;
                });

            // Dimension 2 may be 0 only while dimension 3 is 0.
            Validator.AddRule(nameof(Dimension2MaxInput),
                () =>
                {
                    if (IsScalar)
                        return new RuleResult();

                    var result = RuleResultHelper.AssertBetween_andNotNull(Dimension2MaxInputVal, 0, MAX_ARRAY_SIZE);
                    if (result.HasError())
                        return result;

                    // If dimension 3 is used, dimension 2 must also be above 0.
                    if (Dimension3MaxInputVal > 0)
                    {
                        // Example: inputs "4", "0", "2" put an error on dimension 2, even though
                        // each value is in range.
                        return RuleResultHelper.AssertLarger0(Dimension2MaxInputVal);
                    }

                    return result;
                });


            // Only a range check is needed here, because no later dimension depends on dimension
            // 3.
            Validator.AddRule(nameof(Dimension3MaxInput),
                () =>
                {
                    if (IsScalar)
                        return new RuleResult();

                    return RuleResultHelper.AssertBetween_andNotNull(Dimension3MaxInputVal, 0, MAX_ARRAY_SIZE);
                });
        }


        public bool IsScalar
        {
            get
            {
                return _isScalar;
            }

            // Switching scalar mode changes every rule's outcome, so all fields are revalidated.
            set
            {
                // The early return skips the notices and the full revalidation when the mode does
                // not change.
                if (_isScalar == value)
                    return;

                _isScalar = value;

                // The summary, the range warning and the OK state all read IsScalar, so they are
                // refreshed together with it.
                RaisePropertyChanged(nameof(IsTotalSizeInfoVisible));
                RaisePropertyChanged(nameof(IsOutOfRange));
                RaisePropertyChanged(nameof(OutOfRangeInfo));

                RaisePropertyChanged(nameof(IsOkCommandEnabled));
                RaisePropertyChanged(nameof(OkCommand));

                RaisePropertyChanged(nameof(IsScalar));

                // A single field's rule would leave the other fields' errors stale after the mode
                // changes.
                Validator.ValidateAll();
            }
        }



        /// <summary>
        /// Only the constructor and OkCommand write it, so the private setter keeps callers from
        /// changing it.
        /// </summary>
        public PlcArrayInfo ResultInfo
        {
            get
            {
                return _resultInfo;
            }

            private set
            {
                if (Object.Equals(_resultInfo, value))
                    return;

                _resultInfo = value;

                RaisePropertyChanged(nameof(ResultInfo));
            }
        }




        private string _dimension1MaxInput;

        public string Dimension1MaxInput
        {
            get
            {
                return _dimension1MaxInput;
            }

            set
            {
                if (string.Equals(_dimension1MaxInput, value))
                    return;

                _dimension1MaxInput = value;

                // The enable flags for dimensions 2 and 3 and every size and total read this text,
                // so each is re-raised.
                RaisePropertyChanged(nameof(Dimension1MaxInputVal));
                RaisePropertyChanged(nameof(IsDimension2MaxInputEnabled));
                RaisePropertyChanged(nameof(IsDimension3MaxInputEnabled));
                RaisePropertyChanged(nameof(Dimension1Size));
                RaisePropertyChanged(nameof(Dimension1Used));
                RaisePropertyChanged(nameof(TotalCount));
                RaisePropertyChanged(nameof(TotalBits));
                RaisePropertyChanged(nameof(TotalSizeInfo));

                RaisePropertyChanged(nameof(IsOkCommandEnabled));
                RaisePropertyChanged(nameof(OkCommand));

                RaisePropertyChanged(nameof(Dimension1MaxInput));

                // Validation runs before IsOutOfRange is raised, because TotalCount depends on
                // HasErrors.
                Validator.ValidateCaller(nameof(Dimension1MaxInput));

                RaisePropertyChanged(nameof(IsOutOfRange));
                RaisePropertyChanged(nameof(OutOfRangeInfo));
            }
        }

        /// <summary>
        /// ToInt turns the text into an int?, and the not-null range rule turns a null into a
        /// validation error.
        /// </summary>
        public int? Dimension1MaxInputVal
        {
            get
            {
                return Dimension1MaxInput.ToInt();
            }
        }


        private string _dimension2MaxInput;

        public string Dimension2MaxInput
        {
            get
            {
                return _dimension2MaxInput;
            }

            set
            {
                if (string.Equals(_dimension2MaxInput, value))
                    return;

                _dimension2MaxInput = value;

                RaisePropertyChanged(nameof(Dimension2MaxInputVal));
                // IsDimension2MaxInputEnabled is not raised here, because it depends only on
                // dimension 1.
                RaisePropertyChanged(nameof(IsDimension3MaxInputEnabled));
                RaisePropertyChanged(nameof(Dimension2Size));
                RaisePropertyChanged(nameof(Dimension2Used));
                RaisePropertyChanged(nameof(TotalCount));
                RaisePropertyChanged(nameof(TotalBits));
                RaisePropertyChanged(nameof(TotalSizeInfo));

                RaisePropertyChanged(nameof(IsOkCommandEnabled));
                RaisePropertyChanged(nameof(OkCommand));

                RaisePropertyChanged(nameof(Dimension2MaxInput));

                Validator.ValidateCaller(nameof(Dimension2MaxInput));

                RaisePropertyChanged(nameof(IsOutOfRange));
                RaisePropertyChanged(nameof(OutOfRangeInfo));
            }
        }

        public int? Dimension2MaxInputVal
        {
            get
            {
                return Dimension2MaxInput.ToInt();
            }
        }

        /// <summary>
        /// A null value compares as false, so unparsable text in dimension 1 also disables
        /// dimension 2.
        /// </summary>
        public bool IsDimension2MaxInputEnabled
        {
            get
            {
                return Dimension1MaxInputVal > 0;
            }
        }



        private string _dimension3MaxInput;

        public string Dimension3MaxInput
        {
            get
            {
                return _dimension3MaxInput;
            }

            set
            {
                if (string.Equals(_dimension3MaxInput, value))
                    return;

                _dimension3MaxInput = value;

                // No enable flag depends on dimension 3, so only its own size, usage and totals
                // are raised.
                RaisePropertyChanged(nameof(Dimension3MaxInputVal));
                RaisePropertyChanged(nameof(Dimension3Size));
                RaisePropertyChanged(nameof(Dimension3Used));
                RaisePropertyChanged(nameof(TotalCount));
                RaisePropertyChanged(nameof(TotalBits));
                RaisePropertyChanged(nameof(TotalSizeInfo));

                RaisePropertyChanged(nameof(IsOkCommandEnabled));
                RaisePropertyChanged(nameof(OkCommand));

                RaisePropertyChanged(nameof(Dimension3MaxInput));

                Validator.ValidateCaller(nameof(Dimension3MaxInput));

                RaisePropertyChanged(nameof(IsOutOfRange));
                RaisePropertyChanged(nameof(OutOfRangeInfo));
            }
        }

        public int? Dimension3MaxInputVal
        {
            get
            {
                return Dimension3MaxInput.ToInt();
            }
        }



        /// <summary>
        /// Dimension 3 opens only when both earlier dimensions are above 0, which follows the
        /// fill-in order the rules enforce.
        /// </summary>
        public bool IsDimension3MaxInputEnabled
        {
            get
            {
                return Dimension1MaxInputVal > 0 && Dimension2MaxInputVal > 0;
            }
        }


        public string Dimension1Size
        {
            get
            {
                if (Dimension1MaxInputVal == null)
                    return "";

                // Bounds are inclusive. A max of 4 gives a size of 5.
                return (Dimension1MaxInputVal + 1).ToString();
            }
        }

        public string Dimension2Size
        {
            get
            {
                if (Dimension2MaxInputVal == null)
                    return "";

                // A null value gives an empty string instead of a number, so the view shows
                // nothing for unparsable text.
                return (Dimension2MaxInputVal + 1).ToString();
            }
        }

        public string Dimension3Size
        {
            get
            {
                if (Dimension3MaxInputVal == null)
                    return "";

                return (Dimension3MaxInputVal + 1).ToString();
            }
        }



        /// <summary>
        /// A max of 0 counts as unused, even though the Size properties would show it as 1.
        /// </summary>
        public bool Dimension1Used
        {
            get { return Dimension1MaxInputVal > 0; }
        }

        public bool Dimension2Used
        {
            get { return Dimension2MaxInputVal > 0; }
        }

        public bool Dimension3Used
        {
            get { return Dimension3MaxInputVal > 0; }
        }




        public int? TotalCount
        {
            get
            {
                // Null while any field is invalid, so totals are never built from unparsed input.
                if (HasErrors)
                    return null;

                // The element count comes from PlcArrayInfo, built from the used dimensions only.
                return getArrayInfo().ElementCount;
            }
        }

        public int? TotalBits
        {
            get
            {
                // With 5 elements of a 16-bit type, this gives 80 bits.
                // The dimensions are multiplied as doubles, since their int product can overflow.
                var info = getArrayInfo();
                // Unused dimensions are written as 0 by getArrayInfo, so each of them adds a
                // factor of 1. Example: maxes 99, 9 and 0 with 32-bit elements give 100 × 10 × 1 ×
                // 32 = 32000.
                double? bits = TotalCount == null ? null : (double?)(info.Dimension1Max + 1d) * (info.Dimension2Max + 1) * (info.Dimension3Max + 1) * _typeSizeInBit;
                // Products past int.MaxValue are clamped to it rather than wrapping, so very large
                // arrays still trip IsOutOfRange. A null result stays null.
                return bits > int.MaxValue ? int.MaxValue : (int?)bits;
            }
        }



        /// <summary>
        /// 总结信息是否显示
        /// </summary>
        public bool IsTotalSizeInfoVisible
        {
            // The summary is hidden in scalar mode and while any field has an error, when
            // TotalCount is null.
            get { return IsScalar == false && HasErrors == false; }
        }


        /// <summary>
        /// 总结信息
        /// </summary>
        public string TotalSizeInfo
        {
            get
            {
                // A null TotalCount or TotalBits prints as empty text. This does not show, because
                // the summary is hidden whenever either is null.
                var info = $"{TotalCount} {LAN.ITEMS}  {TotalBits} {LAN.BITS}";

                // The byte count is shown only for whole bytes. 80 bits shows 10 bytes, but 12
                // bits shows none.
                if (TotalBits % 8 == 0)
                {
                    info += $"  {TotalBits / 8} {LAN.BYTES}";
                }

                return info;
            }
        }



        public bool IsOutOfRange
        {
            get
            {
                // A null TotalBits compares as false, so invalid input never counts as out of
                // range.
                return TotalBits > _availableBits && IsScalar == false;
            }
        }



        public string OutOfRangeInfo
        {
            get
            {
                // Null while in range, so a view bound to this text can show nothing.
                if (IsOutOfRange == false)
                    return null;

                return string.Format(LAN.ONLY_N_BITS_AVAILABLE, _availableBits);
            }
        }








        /// <summary>
        /// Called after validation state changes, so views bound to HasErrors-derived properties
        /// refresh.
        /// </summary>
        public override void RaiseValidationDepedentPropertiesChanged()
        {

            // These three properties read HasErrors, so they must be refreshed after each
            // validation pass.
            RaisePropertyChanged(nameof(IsTotalSizeInfoVisible));
            RaisePropertyChanged(nameof(TotalSizeInfo));

            RaisePropertyChanged(nameof(IsOkCommandEnabled));
        }

        private RelayCommand _okCommand;

        public RelayCommand OkCommand
        {
            get
            {
                // The command is created once, on first access. It has no can-execute check, so a
                // view disables OK by binding to IsOkCommandEnabled.
                return _okCommand
                    ?? (_okCommand = new RelayCommand(
                    () =>
                    {
                        // Scalar mode yields a default PlcArrayInfo, regardless of any dimension
                        // input.
                        ResultInfo = IsScalar ? new PlcArrayInfo() : getArrayInfo();
                    }));
            }
        }


        public bool IsOkCommandEnabled
        {
            // OK needs both valid inputs and a total that fits into the available bits. In scalar
            // mode IsOutOfRange is false, and the rules always pass.
            get { return HasErrors == false && IsOutOfRange == false; }
        }




        /// <summary>
        /// Unused dimensions (max 0) are written as 0. .Value is reached only when the value is
        /// above 0, so it is never null there.
        /// </summary>
        private PlcArrayInfo getArrayInfo()
        {
            return new PlcArrayInfo
            {
                Dimension1Max = Dimension1Used ? Dimension1MaxInputVal.Value : 0,
                Dimension2Max = Dimension2Used ? Dimension2MaxInputVal.Value : 0,
                Dimension3Max = Dimension3Used ? Dimension3MaxInputVal.Value : 0
            };
        }
    }
}
