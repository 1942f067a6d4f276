/*
 * Builds the main window's styles, layout and named controls entirely in code.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace ClipGenPro.App;

public partial class MainWindow : Window
{
    /// <summary>
    /// Named controls become findable only after the scope is set and completed at the end.
    /// </summary>
    private void InitializeComponent()
    {
        var scope = new NameScope();

        IBrush Solid(uint argb) => new ImmutableSolidColorBrush(argb);
        IBrush muted = Solid(0xFF91A0BD);
        IBrush line = Solid(0xFF25314B);

        T Named<T>(string name, T control) where T : Control
        {
            control.Name = name;
            scope.Register(name, control);
            return control;
        }

        T Cell<T>(T control, int row = 0, int column = 0, int rowSpan = 1, int columnSpan = 1) where T : Control
        {
            Grid.SetRow(control, row);
            Grid.SetColumn(control, column);
            Grid.SetRowSpan(control, rowSpan);
            Grid.SetColumnSpan(control, columnSpan);
            return control;
        }

        TextBlock Caption(string text) => new TextBlock { Text = text, Foreground = muted, FontSize = 11 };
        TextBlock Heading(string text) => new TextBlock { Text = text, FontSize = 15, FontWeight = FontWeight.Bold };
        TextBlock MenuEntry(string text) => new TextBlock { Text = text, Margin = new Thickness(10, 8, 10, 8) };
        TextBlock Section(string text, double top) => new TextBlock { Text = text, Foreground = muted, FontSize = 11, Margin = new Thickness(0, top, 0, 4) };
        TextBlock BigValue(string name, string text) => Named(name, new TextBlock { Text = text, FontSize = 22, FontWeight = FontWeight.Bold });

        Button Action(string content, EventHandler<RoutedEventArgs>? onClick = null, bool primary = false)
        {
            var button = new Button { Content = content };
            if (primary) button.Classes.Add("primary");
            if (onClick != null) button.Click += onClick;
            return button;
        }

        Button Preset(string seconds)
        {
            var button = Action(seconds + "s", OnDurationPresetClick);
            button.Tag = seconds;
            button.Padding = new Thickness(8, 4);
            button.Margin = new Thickness(0, 0, 5, 5);
            return button;
        }

        Button Nudge(string content, string tag, int column)
        {
            var button = Cell(Action(content, OnTimelineNudgeClick), column: column);
            button.Tag = tag;
            button.Padding = new Thickness(10, 5);
            return button;
        }

        Border Card(Control child)
        {
            var border = new Border { Child = child };
            border.Classes.Add("card");
            return border;
        }

        Border Tile(Control child) => new Border
        {
            Background = Solid(0x66020617),
            BorderBrush = line,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(12),
            Padding = new Thickness(10),
            Child = child
        };

        Border Pill(string name, string text) => new Border
        {
            Background = Solid(0xAA020617),
            CornerRadius = new CornerRadius(999),
            Padding = new Thickness(8, 4),
            Child = Named(name, new TextBlock { Text = text, FontSize = 11 })
        };

        Title = "ClipGen Pro — C# Preview";
        Width = 1280;
        Height = 820;
        MinWidth = 1050;
        MinHeight = 680;
        Background = Solid(0xFF060914);

        Styles.Add(new Style(x => x.OfType<TextBlock>())
        {
            Setters = { new Setter(TextBlock.ForegroundProperty, Solid(0xFFEDF2FF)) }
        });
        Styles.Add(new Style(x => x.OfType<Button>())
        {
            Setters =
            {
                new Setter(Button.BackgroundProperty, Solid(0xFF172036)),
                new Setter(Button.ForegroundProperty, Solid(0xFFEDF2FF)),
                new Setter(Button.BorderBrushProperty, line),
                new Setter(Button.BorderThicknessProperty, new Thickness(1)),
                new Setter(Button.CornerRadiusProperty, new CornerRadius(10)),
                new Setter(Button.PaddingProperty, new Thickness(12, 8))
            }
        });
        Styles.Add(new Style(x => x.OfType<Button>().Class("primary"))
        {
            Setters =
            {
                new Setter(Button.BackgroundProperty, Solid(0xFF22D3EE)),
                new Setter(Button.ForegroundProperty, Solid(0xFF03101C)),
                new Setter(Button.FontWeightProperty, FontWeight.Bold)
            }
        });
        Styles.Add(new Style(x => x.OfType<Border>().Class("card"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, Solid(0xFF10182C)),
                new Setter(Border.BorderBrushProperty, line),
                new Setter(Border.BorderThicknessProperty, new Thickness(1)),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(16)),
                new Setter(Border.PaddingProperty, new Thickness(14))
            }
        });

        // Top bar
        var header = Cell(new Border
        {
            Background = Solid(0xFF040812),
            BorderBrush = line,
            BorderThickness = new Thickness(0, 0, 0, 1),
            Child = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                Margin = new Thickness(18, 0),
                Children =
                {
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        VerticalAlignment = VerticalAlignment.Center,
                        Spacing = 12,
                        Children =
                        {
                            new Border
                            {
                                Width = 36,
                                Height = 36,
                                CornerRadius = new CornerRadius(11),
                                Background = Solid(0xFF22D3EE)
                            },
                            new StackPanel
                            {
                                Children =
                                {
                                    new TextBlock { Text = "ClipGen Pro", FontSize = 18, FontWeight = FontWeight.Bold },
                                    new TextBlock { Text = "OpusClip local, barato e em português", Foreground = muted, FontSize = 11 }
                                }
                            }
                        }
                    },
                    Cell(new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        VerticalAlignment = VerticalAlignment.Center,
                        Spacing = 10,
                        Children =
                        {
                            new Border
                            {
                                Background = Solid(0xFF10182C),
                                BorderBrush = line,
                                BorderThickness = new Thickness(1),
                                CornerRadius = new CornerRadius(999),
                                Padding = new Thickness(10, 6),
                                Child = new TextBlock { Text = "Trial: 7 dias • Preview local", Foreground = muted, FontSize = 12 }
                            },
                            Action("Exportar Clips", primary: true)
                        }
                    }, column: 1)
                }
            }
        }, row: 0, columnSpan: 3);

        // Left menu
        var sidebar = Cell(new Border
        {
            Background = Solid(0xFF090E1C),
            BorderBrush = line,
            BorderThickness = new Thickness(0, 0, 1, 0),
            Padding = new Thickness(14),
            Child = new StackPanel
            {
                Spacing = 8,
                Children =
                {
                    Section("PROJETO", 8),
                    new Border
                    {
                        Background = Solid(0xFF10233A),
                        BorderBrush = Solid(0xFF225A74),
                        BorderThickness = new Thickness(1),
                        CornerRadius = new CornerRadius(12),
                        Padding = new Thickness(10),
                        Child = new TextBlock { Text = "● Novo corte" }
                    },
                    MenuEntry("📁 Meus projetos"),
                    MenuEntry("🎞\uFE0F Clips gerados"),
                    MenuEntry("📲 Enviar ao celular"),
                    Section("FERRAMENTAS", 20),
                    MenuEntry("✂\uFE0F Cortes IA"),
                    MenuEntry("💬 Legendas"),
                    MenuEntry("🧲 Timeline magnética"),
                    MenuEntry("🎯 Reframe inteligente"),
                    MenuEntry("🧩 B-roll assistido"),
                    Section("SISTEMA", 20),
                    MenuEntry("⚙\uFE0F API Keys"),
                    MenuEntry("🖥\uFE0F GPU e Drivers"),
                    MenuEntry("🔐 Licença")
                }
            }
        }, row: 1, column: 0);

        // Center: input video and export settings
        var inputCard = Card(new StackPanel
        {
            Spacing = 12,
            Children =
            {
                new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                    Children =
                    {
                        Heading("Vídeo de entrada"),
                        Cell(new TextBlock { Text = "metadados reais via ffprobe", Foreground = muted, FontSize = 12 }, column: 1)
                    }
                },
                new Border
                {
                    Height = 290,
                    Background = Solid(0xFF020617),
                    BorderBrush = Solid(0xFF364153),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(18),
                    Child = new Grid
                    {
                        Children =
                        {
                            new TextBlock
                            {
                                Text = "▶",
                                FontSize = 52,
                                HorizontalAlignment = HorizontalAlignment.Center,
                                VerticalAlignment = VerticalAlignment.Center,
                                Opacity = 0.75
                            },
                            new StackPanel
                            {
                                Orientation = Orientation.Horizontal,
                                VerticalAlignment = VerticalAlignment.Bottom,
                                Margin = new Thickness(16),
                                Spacing = 7,
                                Children =
                                {
                                    Pill("ResolutionText", "Resolução: —"),
                                    Pill("DurationText", "Duração: —"),
                                    Pill("FpsText", "FPS: —"),
                                    Pill("CodecText", "Codec: —")
                                }
                            }
                        }
                    }
                },
                new Border
                {
                    BorderBrush = Solid(0x6622D3EE),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(14),
                    Padding = new Thickness(14),
                    Background = Solid(0x1122D3EE),
                    Child = new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                        Children =
                        {
                            new StackPanel
                            {
                                Children =
                                {
                                    Named("SelectedFileText", new TextBlock { Text = "Nenhum vídeo selecionado", FontWeight = FontWeight.Bold }),
                                    new TextBlock { Text = "MP4, MOV, MKV • podcasts, aulas, cultos, vídeos longos", Foreground = muted, FontSize = 12 }
                                }
                            },
                            Cell(Action("Selecionar vídeo", OnSelectVideoClick, primary: true), column: 1)
                        }
                    }
                }
            }
        });

        var rerunButton = Cell(Action("Reexecutar", OnRunGpuDiagnosticClick), column: 1);
        rerunButton.Padding = new Thickness(8, 4);
        rerunButton.FontSize = 11;

        var exportCard = Cell(Card(new StackPanel
        {
            Spacing = 10,
            Children =
            {
                Heading("Preparar corte teste"),
                Tile(new StackPanel
                {
                    Children =
                    {
                        Caption("Formato de saída"),
                        new TextBlock { Text = "Vertical 9:16 • safe blur", FontWeight = FontWeight.Bold, TextWrapping = TextWrapping.Wrap },
                        new TextBlock { Text = "Mantém o vídeo inteiro e preenche fundo com blur para evitar cortar rosto/cabeça.", Foreground = muted, FontSize = 11, TextWrapping = TextWrapping.Wrap }
                    }
                }),
                Tile(new StackPanel
                {
                    Children =
                    {
                        Caption("Preset de exportação"),
                        new TextBlock { Text = "Compatibilidade • CRF 23 • AAC 160k • FastStart", FontWeight = FontWeight.Bold, TextWrapping = TextWrapping.Wrap },
                        new TextBlock { Text = "Seguro para WhatsApp, Instagram, TikTok e YouTube Shorts.", Foreground = muted, FontSize = 11, TextWrapping = TextWrapping.Wrap }
                    }
                }),
                Tile(new StackPanel
                {
                    Children =
                    {
                        Caption("Encoder escolhido"),
                        Named("EncoderText", new TextBlock { Text = "Detectando...", FontWeight = FontWeight.Bold })
                    }
                }),
                Tile(new StackPanel
                {
                    Spacing = 8,
                    Children =
                    {
                        new Grid
                        {
                            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                            Children =
                            {
                                Caption("Status GPU/driver"),
                                rerunButton
                            }
                        },
                        Named("GpuStatusText", new TextBlock { Text = "Aguardando teste", TextWrapping = TextWrapping.Wrap })
                    }
                }),
                Tile(new StackPanel
                {
                    Children =
                    {
                        Caption("Orientação"),
                        Named("DriverHintText", new TextBlock { Text = "O app vai testar NVIDIA, AMD, Intel e CPU automaticamente.", TextWrapping = TextWrapping.Wrap })
                    }
                }),
                Tile(new StackPanel
                {
                    Spacing = 8,
                    Children =
                    {
                        Caption("Pasta de saída"),
                        Named("OutputFolderText", new TextBlock { Text = "Padrão: Vídeos/ClipGenPro/Clips", FontWeight = FontWeight.Bold, TextWrapping = TextWrapping.Wrap }),
                        new Grid
                        {
                            ColumnDefinitions = new ColumnDefinitions("*,*"),
                            ColumnSpacing = 8,
                            Children =
                            {
                                Action("Escolher pasta", OnSelectOutputFolderClick),
                                Cell(Action("Abrir última pasta", OnOpenOutputFolderClick), column: 1)
                            }
                        }
                    }
                }),
                Tile(new StackPanel
                {
                    Spacing = 8,
                    Children =
                    {
                        Caption("Legenda queimada"),
                        Named("SubtitleFileText", new TextBlock { Text = "Nenhuma legenda selecionada", FontWeight = FontWeight.Bold, TextWrapping = TextWrapping.Wrap }),
                        new Grid
                        {
                            ColumnDefinitions = new ColumnDefinitions("*,*"),
                            ColumnSpacing = 8,
                            Children =
                            {
                                Action("Selecionar legenda", OnSelectSubtitleClick),
                                Cell(Action("Limpar legenda", OnClearSubtitleClick), column: 1)
                            }
                        }
                    }
                }),
                Tile(new StackPanel
                {
                    Children =
                    {
                        Caption("Saída"),
                        Named("OutputText", new TextBlock { Text = "—", TextWrapping = TextWrapping.Wrap })
                    }
                }),
                Action("Exportar fila atual", OnExportQueueClick, primary: true),
                new TextBlock
                {
                    Text = "Agora o fluxo já usa a fila manual: adicionar clips → selecionar vídeo → exportar todos em vertical.",
                    Foreground = muted,
                    FontSize = 12,
                    TextWrapping = TextWrapping.Wrap
                }
            }
        }), column: 1);

        var center = Cell(new ScrollViewer
        {
            Padding = new Thickness(16),
            Content = new StackPanel
            {
                Spacing = 14,
                Children =
                {
                    new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitions("1.2*,0.8*"),
                        ColumnSpacing = 14,
                        Children = { inputCard, exportCard }
                    },
                    new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitions("*,*,*"),
                        ColumnSpacing = 8,
                        Children =
                        {
                            Card(new StackPanel
                            {
                                Children =
                                {
                                    BigValue("ClipsText", "0"),
                                    Caption("clips gerados nesta sessão")
                                }
                            }),
                            Cell(Card(new StackPanel
                            {
                                Children =
                                {
                                    BigValue("ViralScoreText", "—"),
                                    Caption("score viral médio da fila")
                                }
                            }), column: 1),
                            Cell(Card(new StackPanel
                            {
                                Children =
                                {
                                    BigValue("BridgeStatusText", "QR"),
                                    Caption("Local Bridge celular")
                                }
                            }), column: 2)
                        }
                    }
                }
            }
        }, row: 1, column: 1);

        // Right: clip queue and phone bridge
        var presets = new WrapPanel();
        foreach (var seconds in new[] { "10", "15", "30", "60", "90", "120", "240" })
            presets.Children.Add(Preset(seconds));

        var queueCard = Card(new StackPanel
        {
            Spacing = 8,
            Children =
            {
                new TextBlock { Text = "Novo clip", FontWeight = FontWeight.Bold },
                Caption("Título"),
                Named("ClipTitleInput", new TextBox { Text = "Novo corte", PlaceholderText = "Ex: Melhor momento" }),
                new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("*,*"),
                    ColumnSpacing = 8,
                    Children =
                    {
                        new StackPanel
                        {
                            Children =
                            {
                                Caption("Início"),
                                Named("ClipStartInput", new TextBox { Text = "00:00", PlaceholderText = "mm:ss" })
                            }
                        },
                        Cell(new StackPanel
                        {
                            Children =
                            {
                                Caption("Duração"),
                                Named("ClipDurationInput", new TextBox { Text = "00:30", PlaceholderText = "mm:ss" })
                            }
                        }, column: 1)
                    }
                },
                Caption("Duração rápida"),
                presets,
                Action("Adicionar clip", OnAddClipClick, primary: true),
                new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("*,*"),
                    ColumnSpacing = 8,
                    Children =
                    {
                        Action("Remover último", OnRemoveLastClipClick),
                        Cell(Action("Limpar fila", OnClearClipQueueClick), column: 1)
                    }
                }
            }
        });

        var bridgeCard = Card(new StackPanel
        {
            Spacing = 8,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Children =
            {
                new TextBlock { Text = "📲 Local Bridge / QR Code", FontSize = 15, FontWeight = FontWeight.Bold, HorizontalAlignment = HorizontalAlignment.Center },
                new TextBlock
                {
                    Text = "Envie vídeo do celular para este PC pela mesma rede Wi‑Fi.",
                    Foreground = muted,
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Center
                },
                new Border
                {
                    Width = 156,
                    Height = 156,
                    Background = Solid(0xFFFFFFFF),
                    CornerRadius = new CornerRadius(12),
                    Padding = new Thickness(8),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Child = Named("BridgeQrImage", new Image { Stretch = Stretch.Uniform })
                },
                Named("BridgeUrlText", new TextBlock
                {
                    Text = "Bridge parado",
                    FontWeight = FontWeight.Bold,
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Center
                }),
                Named("BridgeFolderText", new TextBlock
                {
                    Text = "Pasta: —",
                    Foreground = muted,
                    TextWrapping = TextWrapping.Wrap,
                    FontSize = 11
                }),
                new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("*,*"),
                    ColumnSpacing = 8,
                    Children =
                    {
                        Action("Iniciar bridge", OnStartBridgeClick, primary: true),
                        Cell(Action("Parar", OnStopBridgeClick), column: 1)
                    }
                },
                Action("Abrir pasta recebida", OnOpenBridgeFolderClick)
            }
        });

        var rightPanel = Cell(new Border
        {
            Background = Solid(0xFF090E1C),
            BorderBrush = line,
            BorderThickness = new Thickness(1, 0, 0, 0),
            Padding = new Thickness(14),
            Child = new ScrollViewer
            {
                Content = new StackPanel
                {
                    Spacing = 10,
                    Children =
                    {
                        Heading("Fila manual de clips"),
                        new TextBlock
                        {
                            Text = "Adicione cortes com título, início e duração. Depois exporte todos em vertical.",
                            Foreground = muted,
                            TextWrapping = TextWrapping.Wrap
                        },
                        queueCard,
                        new TextBlock { Text = "Clips na fila", FontWeight = FontWeight.Bold },
                        Named("ClipQueuePanel", new StackPanel { Spacing = 8 }),
                        bridgeCard
                    }
                }
            }
        }, row: 1, column: 2);

        // Bottom: timeline
        var startSlider = Cell(Named("TimelineStartSlider", new Slider
        {
            Minimum = 0,
            Maximum = 600,
            Value = 0,
            TickFrequency = 1,
            IsSnapToTickEnabled = true
        }), column: 1);
        startSlider.ValueChanged += OnTimelineSliderChanged;

        var durationSlider = Cell(Named("TimelineDurationSlider", new Slider
        {
            Minimum = 1,
            Maximum = 180,
            Value = 30,
            TickFrequency = 1,
            IsSnapToTickEnabled = true
        }), row: 1, column: 1);
        durationSlider.ValueChanged += OnTimelineSliderChanged;

        var plusFive = Nudge("+5s ▶", "start:5", 4);
        plusFive.HorizontalAlignment = HorizontalAlignment.Left;

        var applyNow = Cell(Action("Aplicar agora", OnApplyTimelineClick, primary: true), column: 7);
        applyNow.Padding = new Thickness(10, 5);

        var timeline = Cell(new Border
        {
            Background = Solid(0xFF040812),
            BorderBrush = line,
            BorderThickness = new Thickness(0, 1, 0, 0),
            Padding = new Thickness(18, 12),
            Child = new StackPanel
            {
                Spacing = 8,
                Children =
                {
                    new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                        Children =
                        {
                            Named("TimelineTitleText", new TextBlock { Text = "Timeline magnética real — selecione um clip na fila", FontWeight = FontWeight.Bold }),
                            Cell(Named("TimelineSummaryText", new TextBlock { Text = "início: 00:00 • duração: 00:00", Foreground = muted, FontSize = 12 }), column: 1)
                        }
                    },
                    new Border
                    {
                        Background = Solid(0xFF081020),
                        BorderBrush = line,
                        BorderThickness = new Thickness(1),
                        CornerRadius = new CornerRadius(14),
                        Height = 96,
                        Padding = new Thickness(16, 10),
                        Child = new Grid
                        {
                            RowDefinitions = new RowDefinitions("Auto,Auto"),
                            ColumnDefinitions = new ColumnDefinitions("90,*,90,*,Auto"),
                            RowSpacing = 6,
                            ColumnSpacing = 10,
                            Children =
                            {
                                new TextBlock { Text = "Início", VerticalAlignment = VerticalAlignment.Center, Foreground = muted, FontSize = 12 },
                                startSlider,
                                Cell(Named("TimelineStartText", new TextBlock { Text = "00:00", VerticalAlignment = VerticalAlignment.Center, FontWeight = FontWeight.Bold }), column: 2),
                                Cell(new Border
                                {
                                    Background = Solid(0xFF0B172A),
                                    BorderBrush = Solid(0x661D6A7B),
                                    BorderThickness = new Thickness(1),
                                    CornerRadius = new CornerRadius(999),
                                    Height = 22,
                                    VerticalAlignment = VerticalAlignment.Center,
                                    Child = new Grid
                                    {
                                        Children =
                                        {
                                            Named("TimelineClipBar", new Border
                                            {
                                                HorizontalAlignment = HorizontalAlignment.Left,
                                                Width = 80,
                                                Background = Solid(0x9922D3EE),
                                                CornerRadius = new CornerRadius(999)
                                            })
                                        }
                                    }
                                }, column: 3, rowSpan: 2),
                                Cell(Action("Aplicar", OnApplyTimelineClick, primary: true), column: 4, rowSpan: 2),
                                Cell(new TextBlock { Text = "Duração", VerticalAlignment = VerticalAlignment.Center, Foreground = muted, FontSize = 12 }, row: 1),
                                durationSlider,
                                Cell(Named("TimelineDurationText", new TextBlock { Text = "00:30", VerticalAlignment = VerticalAlignment.Center, FontWeight = FontWeight.Bold }), row: 1, column: 2)
                            }
                        }
                    },
                    new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitions("Auto,Auto,Auto,Auto,*,Auto,Auto,Auto"),
                        ColumnSpacing = 8,
                        Children =
                        {
                            new TextBlock { Text = "Ajuste magnético:", VerticalAlignment = VerticalAlignment.Center, Foreground = muted, FontSize = 12 },
                            Nudge("◀ -5s", "start:-5", 1),
                            Nudge("◀ -1s", "start:-1", 2),
                            Nudge("+1s ▶", "start:1", 3),
                            plusFive,
                            Nudge("Duração -1s", "duration:-1", 5),
                            Nudge("Duração +1s", "duration:1", 6),
                            applyNow
                        }
                    }
                }
            }
        }, row: 2, columnSpan: 3);

        Content = new Grid
        {
            RowDefinitions = new RowDefinitions("64,*,190"),
            ColumnDefinitions = new ColumnDefinitions("245,*,330"),
            Children = { header, sidebar, center, rightPanel, timeline }
        };

        NameScope.SetNameScope(this, scope);
        scope.Complete();
    }
}
