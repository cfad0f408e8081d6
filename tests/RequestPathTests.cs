/*
 * Checks the rules by which RequestPath renders its path and query string.
 */
using System.Collections.Generic;
using Dalnonix.Cms.Content;
using Xunit;

namespace Dalnonix.Cms.Tests
{
    /// <summary>
    /// These tests check how RequestPath renders a path and its query string.
    /// </summary>
    public class RequestPathTests
    {
        [Fact]
        public void Path_TrimsSlashesEncodesValuesAndLowercases()
        {
            // "/Jobs/" is trimmed and lowercased to "jobs", "A B" becomes "a%20b", the segments ""
            // and ("steps", "") add no empty parts, and the constructor's "Run" is rendered as
            // ":run" at the end.
            Assert.Equal("/jobs/a%20b/runs/5/steps:run",
                new RequestPath("/Jobs/", "A B", "Run").WithSegment("/Runs/", 5).WithSegment("").WithSegment("steps", ""));
            Assert.Equal("/jobs", new RequestPath("/jobs", "").ToString());
        }

        [Fact]
        public void QueryString_KeepsValueCaseAndSkipsDefaultsAndNulls()
        {
            var path = new RequestPath("/jobs")
                .WithQueryString("Sort", "ASC", "asc")
                .WithQueryString("Name", (string?)null)
                .WithQueryString("Filter", "Old")
                .WithQueryString("FILTER", "New Value")
                .WithQueryString("Count", 0, 0)
                .WithQueryString("Top", 10, 0);

            // "ASC" is skipped against its default "asc", the null Name is dropped, "FILTER"
            // replaces "Filter" because keys are lowercased, Count 0 equals its default, and
            // values keep their case, as in "New%20Value".
            Assert.Equal("/jobs?filter=New%20Value&top=10", path.ToString());
        }

        [Fact]
        public void QueryString_JoinsCollectionsButNotStrings()
        {
            var path = new RequestPath("/jobs")
                .WithQueryString("Ids", new List<int?> { 1, null, 3 })
                .WithQueryString("Empty", new List<int>())
                .WithQueryString<object>("Text", "a,b");

            // List items are joined with commas and a null item stays empty, giving "1,,3". An
            // empty list adds no parameter, and a string passed as object is written whole rather
            // than as a collection.
            Assert.Equal("/jobs?ids=1,,3&text=a,b", path.ToString());
            Assert.Equal("/jobs", new RequestPath("/jobs").WithQueryString("Empty", new List<int>()).ToString());
        }
    }
}
