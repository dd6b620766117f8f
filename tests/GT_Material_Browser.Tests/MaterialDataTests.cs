/*
 * Checks the material data classes only through their observable results. The tests cover
 * serializing an MTL file and parsing it back, the material name status, the change rules of
 * GTParameter, and item change forwarding in TrulyObservableCollection. They also cover reading
 * appearance lines, status propagation from textures to a DMT reference, and the two forms of
 * cross-hatch names.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GT_Material_Browser.Daten;
using GT_Material_Browser.Enum;
using Xunit;

namespace GT_Material_Browser.Tests
{
    public class MaterialDataTests
    {
        [Fact]
        public void SerializedFileHasTheBlocksThatReadFileParses()
        {
            // A fresh random folder keeps separate runs from reading each other's files.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var file = new GTMtlFile("steel.mtl", "STEEL", new FileInfo(Path.Combine(folder, "steel.mtl")));
            file.Parameter.Add("PTC_MATERIAL_DESCRIPTION", new GTParameter("PTC_MATERIAL_DESCRIPTION") { Type = "String", Value = "Stahl", Access = "Full" });
            file.Parameter.Add("PTC_YOUNG_MODULUS", new GTParameter("PTC_YOUNG_MODULUS") { Type = "Real", Value = "2.100000e+05 MPa", Description = "'E'" });
            // A parameter with a type but no value. Only two blocks are expected below, so
            // Serialize must write no block for it.
            file.Parameter.Add("UNSET", new GTParameter("UNSET") { Type = "Integer" });

            file.Serialize(folder);
            var text = File.ReadAllText(Path.Combine(folder, "steel.mtl"), Encoding.Default);

            // The patterns of GTStartPageViewModel.ReadFile and SplitParameterInformation.
            var blocks = Regex.Matches(text, @"(?<={)[^{]*?(?=})", RegexOptions.Singleline).Cast<Match>()
                .Select(b => Regex.Matches(b.Value, @"(?'x'[^\s]*)[\s]*=[\s]*(?'y'(?<!\s).*)", RegexOptions.Multiline).Cast<Match>()
                    .ToDictionary(m => m.Groups[1].Value.ToLower(), m => m.Groups[2].Value.Trim()))
                .ToList();

            // "Name", then any three characters, then the rest of the line: "Name = STEEL" gives "
            // STEEL", and the trim gives "STEEL".
            Assert.Equal("STEEL", Regex.Match(text, "(?<=^Name...).*", RegexOptions.Multiline).Value.Trim());
            Assert.Equal(2, blocks.Count);
            // The String value comes back wrapped in single quotes, while the Real value below
            // comes back exactly as it was set.
            Assert.Equal("'Stahl'", blocks[0]["default"]);
            Assert.Equal("Full", blocks[0]["access"]);
            // A description that was never set writes no description line.
            Assert.False(blocks[0].ContainsKey("description"));
            Assert.Equal("PTC_YOUNG_MODULUS", blocks[1]["name"]);
            Assert.Equal("2.100000e+05 MPa", blocks[1]["default"]);
            Assert.Equal("'E'", blocks[1]["description"]);
        }

        [Fact]
        public void MaterialNameIsComparedWithTheFileName()
        {
            // The status is Equal although the name is upper case and the path has a folder, so
            // the comparison has to ignore case and use the bare file name.
            var file = new GTMtlFile("sub\\steel.mtl", "STEEL", new FileInfo("steel.mtl"));
            Assert.Equal(GTMaterialNameStatus.Equal, file.MaterialNameStatus);

            file.MaterialName = "IRON";
            // Setting MaterialName alone has to update the status.
            Assert.Equal(GTMaterialNameStatus.Different, file.MaterialNameStatus);
        }

        [Fact]
        public void ParameterValueChangesFollowTheRules()
        {
            var p = new GTParameter("P");
            p.SetValueWithoutChange("1");
            Assert.False(p.Changed);

            // Assigning the same value again does not count as a change; only
            // ForceSetValueWithChange marks one.
            p.Value = "1";
            Assert.False(p.Changed);
            p.ForceSetValueWithChange("1");
            Assert.True(p.Changed);

            var unset = new GTParameter("U");
            // On a parameter with no value, "" is stored as null and does not count as a change.
            // Forcing it stores "" and marks the change.
            unset.Value = "";
            Assert.Null(unset.Value);
            Assert.False(unset.Changed);
            unset.ForceSetValueWithChange("");
            Assert.Equal("", unset.Value);
            Assert.True(unset.Changed);

            // Setting Value in an initializer counts as a change, and an Unset of "Red" makes
            // NotRed false.
            var q = new GTParameter("Q") { Value = "2", Unset = "Red" };
            Assert.True(q.Changed);
            Assert.False(q.NotRed);

            // The clone copies the value but not the change flag, and editing it leaves the
            // original untouched.
            var copy = (GTParameter)q.Clone();
            Assert.Equal("2", copy.Value);
            Assert.False(copy.Changed);
            copy.Value = "3";
            Assert.Equal("2", q.Value);
        }

        [Fact]
        public void CollectionReportsChangesOfItemsItHolds()
        {
            var changed = new List<string>();
            var list = new TrulyObservableCollection<GTListParameter>();
            list.ItemPropertyChanged += (sender, e) => changed.Add(((GTListParameter)sender).Name + "." + e.PropertyName);
            var a = new GTListParameter { Name = "A" };
            var b = new GTListParameter { Name = "B" };
            list.Add(a);
            list.Add(b);

            a.Selected = true;
            list.Remove(a);
            a.Selected = false;
            // Clear has to detach b as well, even though a Reset notification of
            // ObservableCollection carries no old items. Otherwise the change to b after it would
            // be reported.
            list.Clear();
            b.Selected = true;

            Assert.Equal(new[] { "A.Selected" }, changed);
        }

        [Fact]
        public void AppearanceIsReadFromItsDmtLines()
        {
            var appearance = new GTDmtAppearance(new List<string>
            {
                "material name SILVER",
                "ambient_color 1.0 0.5 0",
                "diffuse_color 0.2 0.2 0.2",
                "color_texture_name \"brushed.jpg\"",
                "bump_texture_name none"
            });

            Assert.Equal("SILVER", appearance.Name);
            Assert.Equal("SILVER", appearance.ToString());
            // 1.0 gives FF and 0.5 gives 80 (128, not 7F), so half values round up instead of
            // being cut off.
            Assert.Equal("#FF8000", appearance.AmbientColorBrush);
            // Only the quoted texture name yields a reference, and the quotes are removed; "none"
            // yields nothing.
            Assert.Equal(new[] { "brushed.jpg" }, appearance.DmtReferences.Select(x => x.Value));
            Assert.Equal(GTReferenceType.Texture, appearance.DmtReferences[0].RefType);
        }

        [Fact]
        public void DmtReferenceStatusFollowsItsTextures()
        {
            var dmtRef = new GTDmtReference("PTC_DEFAULT_APPEARANCE", "SILVER", GTReferenceType.Appearance) { RefStatus = GTRefStatus.All };
            var found = new GTReference("t1", "a.jpg", GTReferenceType.Texture) { RefStatus = GTRefStatus.All };
            var missing = new GTReference("t2", "b.jpg", GTReferenceType.Texture);
            var raised = new List<string>();
            dmtRef.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            dmtRef.TextureRefs.Add(found);
            dmtRef.TextureRefs.Add(missing);
            // One of the two textures has status All and the other does not, which makes the
            // reference Partly.
            Assert.Equal(GTRefStatus.Partly, dmtRef.RefStatus);

            missing.RefStatus = GTRefStatus.All;
            Assert.Equal(GTRefStatus.All, dmtRef.RefStatus);
            // Three RefStatus notifications are expected for the three events after subscribing:
            // two adds and one texture status change.
            Assert.Equal(3, raised.Count(x => x == nameof(GTReference.RefStatus)));
        }

        [Fact]
        public void CrossHatchIsReadFromPatLineOrPlainName()
        {
            // The pattern line loses its '*' and splits at the first comma, keeping later commas
            // in the description. A plain name keeps the name and uses the file name as its
            // description.
            var pat = new GTCrossHatch("*ANSI31, Iron, brick", "acad.pat");
            var xch = new GTCrossHatch("steel", "steel.xch");

            Assert.Equal("ANSI31", pat.Name);
            Assert.Equal("Iron, brick", pat.Description);
            Assert.Equal("steel", xch.Name);
            Assert.Equal("steel.xch", xch.Description);
        }
    }
}
