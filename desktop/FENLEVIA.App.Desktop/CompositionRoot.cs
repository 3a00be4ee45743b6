/*
 * Fills a Unity container by scanning two assemblies, hands it to Resolver, then builds
 * AutoMapper's static configuration, and returns the container. Because registration works by
 * scanning, a new class that implements a qualifying interface in either assembly is registered
 * with no change here. The maps link view models, DTOs and stored models, in the directions
 * listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AutoMapper;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Models.Data.DTO;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Utilities;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Unity;
using Unity.Lifetime;

namespace FENLEVIA.App.Desktop
{
    /// <summary>
    /// Builds the container that Resolver hands out, and AutoMapper's maps.
    /// </summary>
    public static class CompositionRoot
    {
        public static UnityContainer Create()
        {
            var container = new UnityContainer();
            // The plugins' current instances are registered as they are, so every consumer gets
            // the same objects.
            container.RegisterInstance<ISettings>( CrossSettings.Current );
            container.RegisterInstance<IConnectivity>( CrossConnectivity.Current );

            // Every service and repository of the app and of this platform, each one shared, so
            // that the session, the connection and the sync's events are the same everywhere.
            var types = typeof( App ).Assembly.GetTypes().Concat( typeof( CompositionRoot ).Assembly.GetTypes() )
                                    .Where( t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition );
            foreach( var type in types )
            {
                // GetInterfaces also yields inherited interfaces, and IsAbstraction picks which of
                // them become contracts.
                foreach( var contract in type.GetInterfaces().Where( IsAbstraction ) )
                {
                    // Registering a contract again replaces the earlier mapping. App's types come
                    // first in the sequence, so for the same contract a class of this assembly
                    // wins over an app class.
                    container.RegisterType( contract, type, new ContainerControlledLifetimeManager() );
                }
            }

            Resolver.SetResolver( container );

            // Reset clears any earlier static configuration, so a repeated Create can initialize
            // the mapper again.
            Mapper.Reset();
            Mapper.Initialize( cfg =>
            {
                // AutoMapper 8 offers the public and the private extension methods of Enumerable
                // as source members; on .NET 7 and later the private ones carry generic
                // constraints that it cannot meet, so only the public ones stay.
                var extensionMethods = (List<MethodInfo>)typeof( Profile ).GetField( "_sourceExtensionMethods", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( cfg );
                // The list is changed in place, and it is the instance that cfg keeps, so the
                // filter holds for every map created below.
                extensionMethods.RemoveAll( m => !m.IsPublic );

                // These maps run one way only, from DTO to stored model; no reverse map is made
                // for these pairs.
                cfg.CreateMap<AtividadeLancamentoDTO, AtividadeLancamento>();
                cfg.CreateMap<AtividadeLancamentoLocalizacaoDTO, AtividadeLancamentoLocalizacao>();
                cfg.CreateMap<AtividadeLancamentoFuncionarioDTO, AtividadeLancamentoFuncionario>();
                cfg.CreateMap<AtividadeLancamentoMefDTO, AtividadeLancamentoMef>();
                cfg.CreateMap<AtividadeLancamentoColunasPersonalizadasDTO, AtividadeLancamentoColunasPersonalizadas>();
                cfg.CreateMap<AtividadeLancamentoLoteDTO, AtividadeLancamentoLote>();
                cfg.CreateMap<AtividadeLancamentoProdutoDTO, AtividadeLancamentoProduto>();

                // The QR-code view model is paired with a model type, not with a DTO.
                cfg.CreateMap<AtividadeLancamentoViewModel, AtividadeLancamentoDTO>().ReverseMap();
                cfg.CreateMap<AtividadeLancamentoLocalizacaoViewModel, AtividadeLancamentoLocalizacaoDTO>().ReverseMap();
                cfg.CreateMap<AtividadeLancamentoFuncionarioViewModel, AtividadeLancamentoFuncionarioDTO>().ReverseMap();
                cfg.CreateMap<AtividadeLancamentoMefViewModel, AtividadeLancamentoMefDTO>().ReverseMap();
                cfg.CreateMap<AtividadeLancamentoLoteViewModel, AtividadeLancamentoLoteDTO>().ReverseMap();
                cfg.CreateMap<AtividadeLancamentoProdutoViewModel, AtividadeLancamentoProdutoDTO>().ReverseMap();
                cfg.CreateMap<AtividadeLancamentoColunaPersonalizadaViewModel, AtividadeLancamentoColunasPersonalizadasDTO>().ReverseMap();
                cfg.CreateMap<AtividadeLancamentoQrCodeViewModel, AtividadeLancamentoQrCode>().ReverseMap();

                // LoteDTO derives from Lote, so inherited members map by name; its extra display
                // and quantity members find no source and keep their defaults.
                cfg.CreateMap<Lote, LoteDTO>();
                cfg.CreateMap<OrdemProducaoProduto, OrdemProducaoProdutoDTO>();
            } );

            return container;
        }

        /// <summary>
        /// Example: a class implementing IAlvoService also yields IBaseService&lt;Alvo, int&gt; and
        /// other generic bases, and only IAlvoService passes.
        /// </summary>
        private static bool IsAbstraction( Type contract )
        {
            // Namespaces are compared exactly, so an interface in a nested namespace is skipped.
            return !contract.IsGenericType
                   && contract != typeof( ICrash )
                   && ( contract.Namespace == "FENLEVIA.App.Abstractions.Services" || contract.Namespace == "FENLEVIA.App.Abstractions.Repositories" );
        }
    }
}
