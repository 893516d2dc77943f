using System;
using System.Linq;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using Xunit;

namespace MPPA.Tests.BusinessLayer
{
    public class MandatorClassTests
    {
        private static MandatorModel New(string name) => new MandatorModel { Name = name, ShortName = "S " + name, IsActive = true, SmtpPort = 25 };

        [Fact]
        public void AddedMandatorIsReadBackAndEdited()
        {
            var name = "Mandator " + Guid.NewGuid();
            var added = new MandatorClass(new MPPAEntities()).AddMandator(New(name));
            Assert.True(added.Success, added.Exception);

            var model = new MandatorClass(new MPPAEntities()).GetMandators().Single(m => m.Name == name);
            model.Description = "edited";
            model.SmtpPort = 2525;
            Assert.Equal("mandators.SuccessEditMessage", new MandatorClass(new MPPAEntities()).EditMandator(model).Message);

            var check = new MandatorClass(new MPPAEntities());
            var read = check.GetMandator(model.Guid);
            Assert.Equal(new object[] { name, model.ShortName, "edited", 2525 }, new object[] { read.Name, read.ShortName, read.Description, read.SmtpPort });
            Assert.Equal(name, check.GetMandatorName(model.Guid.ToString()));
        }

        [Fact]
        public void AddRefusesAnExistingNameOrShortName()
        {
            var mandators = new MandatorClass(new MPPAEntities());
            var first = New("Mandator " + Guid.NewGuid());
            Assert.True(mandators.AddMandator(first).Success);

            var sameName = New(first.Name);
            sameName.ShortName = Guid.NewGuid().ToString();
            var sameShortName = New("Mandator " + Guid.NewGuid());
            sameShortName.ShortName = first.ShortName;
            foreach (var duplicate in new[] { sameName, sameShortName })
            {
                var response = mandators.AddMandator(duplicate);
                Assert.False(response.Success);
                Assert.Equal("mandators.MandatorExists", response.Message);
            }
            Assert.Equal(1, new MPPAEntities().Mandators.Count(m => m.Name == first.Name || m.ShortName == first.ShortName));
        }

        [Fact]
        public void EditRefusesAMandatorThatDoesNotExist()
        {
            var model = New("Mandator " + Guid.NewGuid());
            model.Guid = Guid.NewGuid();
            var response = new MandatorClass(new MPPAEntities()).EditMandator(model);
            Assert.False(response.Success);
            Assert.Equal("mandators.MandatorDoesNotExist", response.Message);
        }
    }
}
