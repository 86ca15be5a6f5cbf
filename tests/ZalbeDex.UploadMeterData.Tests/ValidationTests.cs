/*
 * Checks the regex-based input validators. It covers the inclusive length bounds and their error
 * text, ordered rules where the first failure wins, null treated as an empty string, and that a
 * checked value does not reach the log when debug logging is on. The logging test changes shared
 * AppConfig and log4net state and restores both in its finally block.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;
using Xunit;
using ZalbeDex.UploadMeterData.Data;
using ZalbeDex.UploadMeterData.Util.Validation;

namespace ZalbeDex.UploadMeterData.Tests
{
    public class ValidationTests
    {
        [Fact]
        public void LengthBoundsAreInclusive()
        {
            // Bounds 6 and 20 themselves pass; 5 and 21 fail.
            var rule = new LengthRegexValidation(6, 20);
            Assert.True(rule.Validate(null, new string('a', 6)));
            Assert.True(rule.Validate(null, new string('a', 20)));
            foreach (int length in new[] { 5, 21 })
            {
                // Cleared first, so the assertion proves this very call set the text.
                rule.ErrorText = null;
                Assert.False(rule.Validate(null, new string('a', length)));
                // The text is the template followed by " min~max", here " 6~20".
                Assert.Equal(StringId.LengthErrorTemplate + " 6~20", rule.ErrorText);
            }
        }

        [Fact]
        public void FirstFailingRuleSetsErrorText()
        {
            var rule = new RegexValidation
            {
                ValidationParam = new[]
                {
                    new ValidationParam { Regex = "^.+$", ErrorText = "required" },
                    new ValidationParam { Regex = @"^\d+$", ErrorText = "digits" },
                    new ValidationParam { Regex = "^.{3}$", ErrorText = "three" },
                },
            };
            // "ab" passes the first rule and fails the digits rule, so the third rule's text is
            // never reached.
            Assert.False(rule.Validate(null, "ab"));
            Assert.Equal("digits", rule.ErrorText);
            // "12" now passes the first two rules, so the length-three rule supplies the text.
            Assert.False(rule.Validate(null, "12"));
            Assert.Equal("three", rule.ErrorText);
            Assert.True(rule.Validate(null, "123"));
        }

        [Fact]
        public void CheckedValueIsNotLogged()
        {
            // Initializes the configuration only if it has not been loaded yet, since it is shared
            // with other tests.
            if (AppConfig.Instance.Config == null) AppConfig.Instance.Initialize();
            bool debug = AppConfig.Instance.Config.Debug;
            var repository = (Hierarchy)LogManager.GetRepository(typeof(RegexValidation).Assembly);
            var appender = new MemoryAppender();
            // Debug must be on so validation writes log events at all; the NotEmpty check confirms
            // it did.
            AppConfig.Instance.Config.Debug = true;
            BasicConfigurator.Configure(repository, appender);
            try
            {
                Assert.True(new LengthRegexValidation(6, 20).Validate(null, "my-secret-pass"));
                Assert.NotEmpty(appender.GetEvents());
                Assert.DoesNotContain(appender.GetEvents(), e => e.RenderedMessage.Contains("my-secret-pass"));
            }
            finally
            {
                // Detaches the appender and restores the saved Debug flag so later tests see the
                // previous logging setup.
                repository.Root.RemoveAppender(appender);
                AppConfig.Instance.Config.Debug = debug;
            }
        }

        [Fact]
        public void NullIsCheckedAsEmpty()
        {
            // A minimum of 0 accepts null, so null is measured as length 0.
            Assert.True(new LengthRegexValidation(0, 3).Validate(null, null));
            var rule = new LengthRegexValidation(1, 3);
            Assert.False(rule.Validate(null, null));
            Assert.Equal(StringId.LengthErrorTemplate + " 1~3", rule.ErrorText);
        }
    }
}
