/*
 * Checks how SliceLoader and PeripheralInfo read the CaaS configuration section and the WMI
 * computer model. The feature counts as available and enabled when Version1 or Version2 is true,
 * unless available is false. The device checks compare the Win32_ComputerSystem model with the
 * supported slice and non-slice model lists. Each Configure call rewrites the configuration file,
 * and the asserts that follow expect the new values to take effect.
 */
using IXVEVO.TouchpointAnalyticsClient.HPCaaSClientLib.Properties;
using Xunit;

namespace HPCaaSClientLib.Tests
{
    public class SliceLoaderTests
    {
        [Fact]
        public void SwitchesEnableTheFeature()
        {
            // Removing available and Version2 leaves only the shipped Version1 value, and the
            // feature is off.
            using (var env = new TestEnvironment(new { available = (bool?)null, Version2 = (bool?)null }))
            {
                Assert.False(SliceLoader.IsCaaSFeatureAvailable_and_Enabled());

                // Version1 alone turns the feature on, even with Version2 false.
                env.Configure(new { available = (bool?)null, Version2 = false, Version1 = true });
                Assert.True(SliceLoader.IsCaaSFeatureAvailable_and_Enabled());

                env.Configure(new { available = (bool?)null, Version2 = true });
                Assert.True(SliceLoader.IsCaaSFeatureAvailable_and_Enabled());

                // An explicit available of false overrides both versions and also makes the device
                // not a CaaS device.
                env.Configure(new { available = false, Version2 = true, Version1 = true });
                Assert.False(SliceLoader.IsCaaSFeatureAvailable_and_Enabled());
                Assert.False(SliceLoader.IsCaaSDevice());
            }
        }

        [Fact]
        public void ModelListsDecideTheDevice()
        {
            using (var env = new TestEnvironment())
            {
                Assert.True(SliceLoader.IsCaaSDevice());
                Assert.True(PeripheralInfo.IsSliceModelSupported);

                // With the sample model no longer in the slice list, the device still counts as
                // CaaS but not as a supported slice model.
                env.Configure(new { SupportedSliceModels = new[] { "Room Kit" } });
                Assert.True(SliceLoader.IsCaaSDevice());
                Assert.False(PeripheralInfo.IsSliceModelSupported);

                // Emptying the non-slice list as well leaves the device not a CaaS device.
                env.Configure(new { SupportedSliceModels = new[] { "Room Kit" }, SupportedNonSliceModels = new string[0] });
                Assert.False(SliceLoader.IsCaaSDevice());

                // The model Room Kit Pro 2 is accepted by a list holding only Room Kit, so the
                // match is not whole-string equality.
                env.Wmi["Win32_ComputerSystem"][0]["Model"] = "Room Kit Pro 2";
                env.SaveWmi();
                Assert.True(SliceLoader.IsCaaSDevice());
                Assert.True(PeripheralInfo.IsSliceModelSupported);
            }
        }
    }
}
