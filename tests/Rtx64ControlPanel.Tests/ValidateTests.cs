/*
 * Theory tests for Validate: each listed IPv4 address must throw ArgumentException, and each
 * netmask must be accepted exactly when its case says true.
 */
using System;
using Xunit;

namespace Rtx64ControlPanel.Tests
{
    // The IPv4 checks AddInterface and AddIPV4Configuration apply before adding an address.
    public class ValidateTests
    {
        [Theory]
        [InlineData("192.168.100")]
        [InlineData("192.168.100.256")]
        [InlineData("0.0.0.0")]
        [InlineData("127.0.0.1")]
        public void RejectsAddress(string address)
        {
            Assert.Throws<ArgumentException>(() => Validate.ValidateIpV4Address(address));
        }

        [Theory]
        [InlineData("255.255.255.0", true)]
        [InlineData("255.0.255.0", false)]
        [InlineData("0.0.0.0", false)]
        [InlineData("255.255.255", false)]
        public void NetmaskMustBeContiguous(string netmask, bool valid)
        {
            var error = Record.Exception(() => Validate.ValidateNetMask(netmask));
            Assert.Equal(valid, error == null);
        }
    }
}
