using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using Xunit;

namespace AppCore.Tests
{
    public class ValidatableViewModelBaseTests
    {
        private class VM : ValidatableViewModelBase
        {
            public string Name { get; set; } = "";
            public double? Speed { get; set; } = 5;
            public int Validated;

            public VM()
            {
                Validator.AddRule(nameof(Name), () => RuleResultHelper.AssertNotNullOrEmpty(Name));
                Validator.AddRule(nameof(Speed), () => RuleResultHelper.AssertLarger0(Speed));
            }

            public override void OnValidated() => Validated++;

            public bool ValidateName() => Validator.Validate(nameof(Name)).IsValid;
        }

        [Fact]
        public void FailingRuleGivesItsPropertyAnErrorAndThePassingOneNone()
        {
            KsLanguage.LanManager.Initialize(KsLanguage.LanManager.SupportedLanguages.en_us);
            var vm = new VM();
            var changed = new List<string>();
            vm.ErrorsChanged += (s, e) => changed.Add(e.PropertyName);

            vm.Validate();

            Assert.True(vm.HasErrors);
            Assert.True(vm.HasError(nameof(VM.Name)));
            Assert.False(vm.HasError(nameof(VM.Speed)));
            Assert.Equal(new[] { KsLanguage.LAN.VALUE_EMPTY_OR_UNACCEPTABLE }, vm.GetErrors());
            Assert.Equal(new[] { nameof(VM.Name) }, changed);
            Assert.Equal(2, vm.Validated);

            vm.Name = "axis";
            Assert.True(vm.ValidateName());
            Assert.False(vm.HasErrors);
            Assert.Equal(new[] { nameof(VM.Name), nameof(VM.Name) }, changed);
            Assert.Empty(vm.GetErrors(nameof(VM.Name)).Cast<object>());
        }
    }
}
