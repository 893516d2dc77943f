using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.Repositories;
using Xunit;

namespace MPPA.Tests.DataModel
{
    public class RepositoryTests
    {
        [Fact]
        public void UnitOfWorkSharesOneContextAndSaveWritesAllRepositoriesChanges()
        {
            var db = new MPPAEntities();
            var uow = new com.selvenex.services.mppa.datamodel.UnitOfWork.UnitOfWork(db);
            Assert.Same(uow.StationRepository, uow.StationRepository);
            var station = uow.StationRepository.Add(new Station { Guid = Guid.NewGuid(), Name = "Uow", MandatorGuid = Guid.NewGuid() });
            var terminal = uow.TerminalRepository.Add(new Terminal { Guid = Guid.NewGuid(), StationGuid = station.Guid });
            Assert.Same(terminal, db.Terminals.Local.Single(t => t.Guid == terminal.Guid));
            Assert.Null(new MPPAEntities().Stations.Find(station.Guid));

            uow.Save();

            var other = new MPPAEntities();
            Assert.Equal("Uow", other.Terminals.Find(terminal.Guid).Station.Name);
        }

        [Fact]
        public void AddFindAndDeleteGoThroughTheContext()
        {
            var db = new MPPAEntities();
            var repository = new TransactionRepository(db);
            var transaction = repository.Add(new Transaction { Guid = Guid.NewGuid(), Status = "Started" });
            db.SaveChanges();
            Assert.Same(transaction, repository.Find(transaction.Guid));

            repository.Delete(transaction);
            db.SaveChanges();
            Assert.Null(new TransactionRepository(new MPPAEntities()).Find(transaction.Guid));
        }

        [Fact]
        public void UserRepositoriesFindByTheGuidsStringForm()
        {
            var db = new MPPAEntities();
            var user = Db.User(db);
            db.SaveChanges();
            Assert.Same(user, new UserRepository(db).Find(new Guid(user.Id)));
            Assert.Same(user, new AspNetUserRepository(db).Find(new Guid(user.Id)));
        }

        [Fact]
        public void DeleteAllRemovesOnlyThatUsersRows()
        {
            var db = new MPPAEntities();
            var user = Db.User(db);
            var other = Db.User(db);
            db.Sessions.Add(new Session { Guid = Guid.NewGuid(), UserGuid = user.Id });
            db.Sessions.Add(new Session { Guid = Guid.NewGuid(), UserGuid = other.Id });
            db.CardAlias.Add(new CardAlia { Guid = Guid.NewGuid(), UserId = user.Id });
            db.SaveChanges();

            new SessionRepository(db).DeleteAll(new Guid(user.Id));
            new CardAliasRepository(db).DeleteAll(new Guid(user.Id));
            db.SaveChanges();

            var check = new MPPAEntities();
            Assert.False(check.Sessions.Any(s => s.UserGuid == user.Id));
            Assert.False(check.CardAlias.Any(c => c.UserId == user.Id));
            Assert.True(check.Sessions.Any(s => s.UserGuid == other.Id));
        }

        [Fact]
        public void CardDeleteAllRemovesTheUsersCardLinksButKeepsTheCards()
        {
            var db = new MPPAEntities();
            var user = Db.User(db);
            var layout = db.CardLayouts.Add(new CardLayout { Guid = Guid.NewGuid(), CardType = new CardType { Guid = Guid.NewGuid() } });
            var mandator = db.Mandators.Add(new Mandator { Guid = Guid.NewGuid(), Name = "Cards" });
            var card = db.Cards.Add(new Card { Guid = Guid.NewGuid(), CardLayout = layout, Mandator = mandator });
            db.AspNetUsers_Cards.Add(new AspNetUsers_Cards { Guid = Guid.NewGuid(), UserId = user.Id, Card = card });
            db.SaveChanges();

            new CardRepository(db).DeleteAll(new Guid(user.Id));
            db.SaveChanges();

            var check = new MPPAEntities();
            Assert.False(check.AspNetUsers_Cards.Any(c => c.UserId == user.Id));
            Assert.NotNull(check.Cards.Find(card.Guid));
        }

        [Fact]
        public void DeleteAllOfAnUnknownUserThrows()
        {
            Assert.Throws<NullReferenceException>(() => new TransactionRepository(new MPPAEntities()).DeleteAll(Guid.NewGuid()));
        }

        [Fact]
        public void RepositoriesWithoutUserRowsRefuseDeleteAll()
        {
            var db = new MPPAEntities();
            Assert.Throws<NotSupportedException>(() => new HostRepository(db).DeleteAll(Guid.NewGuid()));
            Assert.Throws<NotSupportedException>(() => new OperatingTimeRepository(db).Find(Guid.NewGuid()));
        }
    }
}
