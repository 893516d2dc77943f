using com.selvenex.services.mppa.businessLayer.Models.MPPAServer;
using com.selvenex.services.mppa.datamodel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    /// <summary>
    /// Each method opens its own MPPAEntities context, so changes made in one call are not shared
    /// with another call's tracked entities.
    /// </summary>
    public class CardAliasClass
    {
        /// <summary>
        /// Metodo para eliiminar una alias dado el id del alias, en el servidor de MPPA.
        /// </summary>
        /// <param name="CardAlias">Alias id que sera eliminado.</param>
        public bool AliasDelete(string CardAlias)
        {
            MPPAEntities _Entity = new MPPAEntities();
            UserClass UserClass = new UserClass(new MPPAEntities());

            UserModel Usuario = UserClass.GetUserLoggedIn();

            if (Usuario != null)
            {
                // Read before the remote delete so the alias's IsDefault flag is known after the
                // server has removed it.
                CardAlia AliasUtilizar = _Entity.CardAlias.Where(c => c.AliasId == CardAlias && Usuario.Id == c.UserId).FirstOrDefault();

                MPPAServicesClient client = new MPPAServicesClient();
                // Result blocks until the server answers; a failed call surfaces as an
                // AggregateException instead of returning false.
                var aliasDeleteTask = client.AliasDeleteAsync(new Guid(Usuario.Id), CardAlias);

                if (aliasDeleteTask.Result.Status == MPPAServer.ResponseStatusEnum.success)
                {
                    #region En caso de que el alias sea el principal

                    if (AliasUtilizar != null && AliasUtilizar.IsDefault)
                    {
                        // From here the return value reports only whether a new default was saved;
                        // the remote delete has already succeeded.
                        return SetAliasDefaultAtDelete(Usuario.Id);
                    }

                    #endregion

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Trae las cuentas(alias) que un usuario tenga en el sistema.
        /// </summary>
        public IQueryable<CardAliasModel> GetCardAliasByUserId()
        {
            MPPAEntities _Entity = new MPPAEntities();
            UserClass UserClass = new UserClass(_Entity);

            UserModel User = UserClass.GetUserLoggedIn();

            List<CardAliasModel> Modelo = new List<CardAliasModel>();

            if (User != null)
            {
                foreach (var item in _Entity.CardAlias.Where(x => x.UserId == User.Id).ToList())
                {
                    Modelo.Add(new CardAliasModel
                    {
                        Guid = item.Guid,
                        AliasId = item.AliasId,
                        CountryCode = item.CountryCode,
                        DisplayText = item.DisplayText,
                        ExpMonth = item.ExpMonth,
                        ExpYear = item.ExpYear,
                        HolderName = item.HolderName,
                        Lifetime = item.Lifetime,
                        MaskedNumber = item.MaskedNumber,
                        Name = item.Name,
                        PaymentMethod = item.PaymentMethod,
                        UserId = new Guid(item.UserId),
                        IsDefault = item.IsDefault
                    });
                }

                return Modelo.AsQueryable();
            }
            else
            {
                // With no logged-in user, an empty sequence is returned, never null.
                return Modelo.AsQueryable();
            }
        }

        /// <summary>
        /// Valida que si el usuario dado por parametro tenga cuentas en MPPA.
        /// </summary>
        /// <param name="Id">Id de usuario al cual le validaremos si genero alias a nuestro server.</param>
        public bool UserHasCards(string Id)
        {
            MPPAEntities _Entity = new MPPAEntities();

            // Checks the id passed in, not the logged-in user.
            CardAlia CardAlias = _Entity.CardAlias.Where(c => c.UserId == Id).FirstOrDefault();

            if (CardAlias != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Permite agregar una cuenta como principal para ser utilizada en las transacciones.
        /// </summary>
        public bool SetDefaultAlias(string AliasId)
        {
            MPPAEntities _Entity = new MPPAEntities();
            UserClass UserClass = new UserClass(_Entity);

            UserModel User = UserClass.GetUserLoggedIn();

            List<CardAliasModel> Modelo = new List<CardAliasModel>();

            if (User != null)
            {
                // Other aliases are cleared first, and all flags are written by the single
                // SaveChanges below. If the target alias is missing, nothing is saved and the
                // previous default stays.
                foreach (var item in _Entity.CardAlias.Where(x => x.AliasId != AliasId && x.UserId == User.Id).ToList())
                {
                    item.IsDefault = false;
                }

                CardAlia CardAlias = _Entity.CardAlias.Where(x => x.AliasId == AliasId && x.UserId == User.Id).FirstOrDefault();

                if (CardAlias == null)
                {
                    return false;
                }

                CardAlias.IsDefault = true;

                try
                {
                    _Entity.SaveChanges();

                    return true;
                }
                catch (Exception e)
                {
                    logger.Log.Socket.Error($"Error at setting the alias as default. {e.Message}");

                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Permite al darle eliminar a una cuenta y en caso de que sea la que este marcada por defecto se pondra a otra como por defecto.
        /// </summary>
        /// <param name="UserId"> Id del usuario que elimina la tarjeta y va a ser utilizado para buscar las alias de ellos.</param>
        public bool SetAliasDefaultAtDelete(string UserId)
        {
            MPPAEntities _Entity = new MPPAEntities();
            UserClass UserClass = new UserClass(_Entity);

            UserModel User = UserClass.GetUserLoggedIn();

            // No ordering is applied, so which of the user's aliases becomes the default depends
            // on the row the database returns first.
            CardAlia Alias = _Entity.CardAlias.Where(c => c.UserId == UserId).FirstOrDefault();

            if (Alias != null)
            {
                Alias.IsDefault = true;

                try
                {
                    _Entity.SaveChanges();

                    return true;
                }
                catch (Exception)
                {
                    logger.Log.Socket.Error("Error at delete alias when setting an alias as default");

                    return false;
                }
            }
            else
            {
                // A user with no aliases left has nothing to mark as default, which counts as
                // success.
                return true;
            }
        }
    }
}
